using DRANOZA.Alvirex.Library.Controls;
using System;
using System.Collections.Generic;
using System.Net;

namespace DRANOZA.Alvirex.CRM2016.Installation
{
    /// <summary>
    /// Shows an installer operation on the module page: header, message, detail and current item in
    /// ID_DIALOG_BODY, one line per step result in ID_DIALOG_LOG.
    /// </summary>
    public class InstallerDialogue : IInstallerDialogue
    {
        readonly WebBrowserControl browser;
        string header = "", message = "", detail = "", item = "";
        readonly List<string> steps = new List<string>();

        public InstallerDialogue(WebBrowserControl browser)
        {
            this.browser = browser;
        }

        public int PrimaryProgress { get; set; }
        public int SecondaryProgress { get; set; }
        public int NumberOfSteps { get; set; }

        public WebControl GetControl(string id)
        {
            return browser.GetOrAddControlById(id);
        }

        void Render()
        {
            GetControl("ID_DIALOG_BODY").Value = string.Format("<h3>{0}</h3><p>{1}</p><p>{2}</p><p>{3}</p>",
                WebUtility.HtmlEncode(header), WebUtility.HtmlEncode(message), WebUtility.HtmlEncode(detail), WebUtility.HtmlEncode(item));
        }

        public void SetContent(string header, string message = "", string detail = "", string item = "")
        {
            this.header = header ?? ""; this.message = message ?? ""; this.detail = detail ?? ""; this.item = item ?? "";
            steps.Clear();
            GetControl("ID_DIALOG_LOG").Value = "";
            Render();
        }

        public void SetHeader(string header) { this.header = header ?? ""; Render(); }
        public void SetMessage(string message) { this.message = message ?? ""; Render(); }
        public void SetDetail(string detail) { this.detail = detail ?? ""; Render(); }
        public void SetItem(string item) { this.item = item ?? ""; Render(); }

        public void Display()
        {
            GetControl("ID_DIALOG_BODY").Visible = true;
        }

        public string GetMessage()
        {
            return message;
        }

        public void AddStepResult(bool success, string successMessage, string failedMessage, Exception err = null)
        {
            var text = success ? successMessage : failedMessage + (err == null ? "" : " " + err.Message);
            steps.Add(string.Format("<div style='color:{0};'>{1}</div>", success ? "green" : "red", WebUtility.HtmlEncode(text)));
            GetControl("ID_DIALOG_LOG").Value = string.Concat(steps);
        }
    }
}
