/*
 * Step names, including the outcomes Start, Continue, Failed, Exception and Sucess and checks such
 * as TestCrmConnection; Start is the default.
 */
using System;

namespace DRANOZA.Alvirex.CRM2016.Installation
{
    public enum KnownSteps_Deprecated
    {
        Start,
        Continue,
        Failed,
        Exception,
        Sucess,
        TranslationFileDownload,
        ProcessingAssembly,
        ProcessingXmlFiles,
        TestCrmConnection,
        TestAccess,
        TestCrmInstalled,
        Deploy
    }
}
