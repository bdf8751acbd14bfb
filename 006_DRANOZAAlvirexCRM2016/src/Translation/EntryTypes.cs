/*
 * Kinds of translation entry; Entity comes first and so is the default, and Unknown is last.
 */
using System;

namespace DRANOZA.Alvirex.CRM2016.Translation
{
    public enum EntryTypes
    {
        Entity,
        Attribute,
        OptionSet,
        Option,
        ImportLabel,
        ImportForm,
        Unknown
    }
}
