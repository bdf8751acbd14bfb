/*
 * Progress dialog contract for installers. SetContent fills the header plus the optional message,
 * detail and item in one call, and each Set* method updates one of these fields. AddStepResult
 * records a step's outcome with an optional exception, and the progress values and step count are
 * settable integers.
 */
using DRANOZA.Alvirex.Library.Controls;
using System;

namespace DRANOZA.Alvirex.CRM2016.Installation
{
    public interface IInstallerDialogue
    {
        void SetContent(string header, string message = "", string detail = "", string item = "");
        void SetHeader(string header);
        void SetMessage(string message);
        void SetDetail(string detail);
        void SetItem(string item);
        void Display();
        string GetMessage();   
        void AddStepResult(bool success, string successMessage, string failedMessage, Exception err = null);
        int PrimaryProgress { get; set; }
        int SecondaryProgress { get; set; }
        int NumberOfSteps { get; set; }     
        WebControl GetControl(string id);
    }
}
