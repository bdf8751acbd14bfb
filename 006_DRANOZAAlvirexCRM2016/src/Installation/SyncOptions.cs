/*
 * Holds settings for syncing two translation files, the SP credentials and URL, and the paging
 * state used to step through the label changes of ApplyContext as HTML pages. The constructor
 * takes the URL from XrmTranslationDataContext and sets a page length of 100. ApplyContext has to
 * be assigned before SkipPage is called.
 */
using DRANOZA.Alvirex.CRM2016.Translation.Data;
using DRANOZA.Alvirex.CRM2016.Translation.Xrm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRANOZA.Alvirex.CRM2016.Installation
{
    public class SyncOptions
    {
        public string FileName1 { get; set; }
        public string FileName2 { get; set; }


        public string SaveAsFileName { get; set; }
        public bool ApplyAll;
        public string SPUserName { get; set; }
        public string SPPassword { get; set; }
        public string SPUrl { get; set; }

        public FillOptions Filter { get; set; }

        internal ITranslationDataContext ApplyContext { get; set; }

        public List<bool> ApplySelection { get; set; }

        public int PageNumber { get; set; }

        public int PageLength { get; set; }

        /// <summary>
        /// Returns the part before the first backslash, or empty when SPUserName has none.
        /// </summary>
        public string GetDomainName()
        {
            string domain = string.Empty;
            if (this.SPUserName.IndexOf('\\') > -1)
            {
                domain = this.SPUserName.Substring(0, this.SPUserName.IndexOf('\\'));
            }
            return domain;
        }

        public string GetStrippedUserName()
        {
            string user = string.Empty;
            if (this.SPUserName.IndexOf('\\') > -1)
            {
                user = this.SPUserName.Substring(this.SPUserName.IndexOf('\\') + 1, this.SPUserName.Length - this.SPUserName.IndexOf('\\') - 1);
            }
            return user;
        }

        /// <summary>
        /// Saves the selection flags onto the current page's changes, where false marks an item
        /// DeSelected, then moves by pages, clamped at zero, and renders the new page. Example:
        /// length 100 and page 2 cover changes 200 to 299; pages -3 then gives page 0.
        /// </summary>
        public string SkipPage(int pages, List<bool> selection = null)
        {
            int skip = PageNumber * PageLength;
            var ss =
                ApplyContext.LocalizedLabels.Changes.Skip(PageNumber * PageLength).Take(PageLength).ToList();
            if (selection != null)
            {
                for (int i = 0; i < selection.Count; i++)
                {
                    ss[i].DeSelected = !selection[i];
                }
            }
            PageNumber += pages;
            if (PageNumber < 0)
                PageNumber = 0;
            return ApplyContext.LocalizedLabels.GetAsHtml(
                PageLength, PageNumber);
        }

        public SyncOptions()
        {
            SPUrl = XrmTranslationDataContext.Url;
            SPUserName = "";
            SPPassword = "";

            Filter = new FillOptions();

            PageLength = 100;
        }

        public string Description { get { return string.Format("{0} with {1}", FileName1, FileName2); } }
    }
}
