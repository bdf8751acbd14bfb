/*
 * Patches web resources that a CRM application serves so that their JavaScript works with a
 * Persian calendar and language. RetrieveWebResource loads the published or unpublished resource
 * for a name and passes the first record through a chain of fixers. Each fixer matches on the end
 * of the resource name, decodes the Base64 "content" attribute as UTF-8 text, edits or appends
 * script, and writes it back encoded. Several edits call functions on an Alvirex object, which the
 * ResourceFile.Alvirex script prepended to the content is expected to define. The second namespace
 * adds a lazily created logger helper and an event-log entry wrapper that parses its message on
 * first use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

using Microsoft.Crm.Application.Platform;
using Microsoft.Crm.Application.Security;

using DRANOZA.Alvirex.Library.BeldeTo.Attributes;
using DRANOZA.Alvirex.BeldeTo;
using DRANOZA.Alvirex.Logging;
using DRANOZA.Alvirex.BeldeTo.CRM2019.Resources;

namespace DRANOZA.Alvirex.BeldeTo.CRM2019
{
    [Rider]
    public class BeldeTo_WebResources
    {
        /// <summary>
        /// The body is empty, so a call returns without checking either argument.
        /// </summary>
        [RiderType("Generic")]
        [Rider("Microsoft.Crm.ObjectModel.WebResourceService.ValidateWebResourceName")]
        public void ValidateWebResourceName(object webResource, bool skipPrefixValidation)
        {
        }

        /// <summary>
        /// Looks up the resources matching the name for the current user and returns the first one
        /// after patching it in memory. Returns null when the lookup gives null or no records.
        /// </summary>
        [Rider("Microsoft.Crm.Application.Components.Handlers.WebResource.RetrieveWebResource")]
        public Microsoft.Crm.Application.Platform.Entity RetrieveWebResource(string webResourceName, string preview)
        {
            ApplicationEntityCollection AllResources;

            // Only the exact string "1" selects unpublished resources. Any other value, including
            // null, reads the published ones.
            if (preview == "1")
            {
                AllResources = DataSource.GetUnpublishedWebResources(webResourceName, UserInformation.Current);
            }
            else
            {
                AllResources = DataSource.GetWebResources(webResourceName, UserInformation.Current);
            }

            if (AllResources == null || AllResources.Count < 1)
                return null;
            
            // An exception in any fixer is swallowed and the record is still returned. Edits that
            // earlier fixers already wrote to the entity stay, and the fixers after the failing
            // one are skipped.
            try
            {
                // Each fixer tests a different name ending, so at most one of them changes a given
                // resource. The rest return without touching it.
                HackCommonJs(webResourceName, AllResources[0]);
                HackDateTimeControl(webResourceName, AllResources[0]);
                HackDateRangeFilterControl(webResourceName, AllResources[0]);
                OfficeUIFarbricFixup.Fix(webResourceName, AllResources[0]);
                FluentUiDateTimeFixUp.Fix(webResourceName, AllResources[0]);
                
            }
            catch
            {
            }
            return AllResources[0];
        }

        /// <summary>
        /// For names ending in "common.js" (case-insensitive), replaces every exact occurrence of
        /// the Hebrew language constructor call with a Persian one. If that literal is absent, the
        /// content is re-encoded unchanged.
        /// </summary>
        static void HackCommonJs(string webResourceName, Microsoft.Crm.Application.Platform.Entity webResource)
        {
            if (webResourceName != null && webResourceName.ToLowerInvariant().EndsWith("common.js"))
            {
                // This decode, edit and re-encode round trip is shared by every fixer. A missing
                // "content" attribute makes FromBase64String throw, and RetrieveWebResource
                // catches that.
                string content = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(webResource.InnerEntity.GetAttributeValue<string>("content")));
                content = content.Replace("Common.Models.Language(\"Hebrew\",\"1037\",\"Hebrew - Israel (1037)\")", "Common.Models.Language(\"Persian\",\"1065\",\"Persian (1065)\")");
                webResource.InnerEntity["content"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(content));
            }
        }

        /// <summary>
        /// Appends the PersianDate script and DateRangeControl_FixUp after the control's own code,
        /// separated by line breaks. Because they come later in the same file, the patch runs once
        /// the control's definitions exist.
        /// </summary>
        static void HackDateRangeFilterControl(string webResourceName, Microsoft.Crm.Application.Platform.Entity webResource)
        {
            

            var targetFileName = "cc_MscrmControls.DateRangeControl.DateRangeFilterControl/DateRangeFilterControl.js";
            // Both sides are lowercased, so a name such as
            // "CC_MSCRMCONTROLS.DATERANGECONTROL.DATERANGEFILTERCONTROL/DATERANGEFILTERCONTROL.JS"
            // also matches.
            if (webResourceName != null
                    && webResourceName.ToLowerInvariant().EndsWith(targetFileName.ToLowerInvariant()))
            {
                var content = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(webResource.InnerEntity.GetAttributeValue<string>("content")));
                content = content + "\r\n  " + ResourceFile.PersianDate +
                    "\r\n" + ResourceFile.DateRangeControl_FixUp ;

                webResource.InnerEntity["content"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(content));
            }

        }

        /// <summary>
        /// Appends DateTimeControl_FixUp after the DateTimeControl script, using the same
        /// case-insensitive path match as the date range fixer.
        /// </summary>
        private static void HackDateTimeControl(string webResourceName, Microsoft.Crm.Application.Platform.Entity webResource)
        {
            // The resource string is read on every call, including calls whose name does not
            // match.
            var hackcode = ResourceFile.DateTimeControl_FixUp;

            var targetFileName = "cc_MscrmControls.FieldControls.DateTimeControl/DateTimeControl.js";
            if (webResourceName != null
                && webResourceName.ToLowerInvariant().EndsWith(targetFileName.ToLowerInvariant()))
            {
                var content = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(webResource.InnerEntity.GetAttributeValue<string>("content")));
                content = content + "\r\n" + hackcode;

                webResource.InnerEntity["content"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(content));
            }
        }


        /// <summary>
        /// For the Fabric React script, inserts an Alvirex call just before
        /// ".prototype._getBoundedDateRange" and then prepends the Alvirex script. This follows the
        /// same steps as OfficeUIFarbricFixup.Fix_GetWeeks.
        /// </summary>
        static void HackOfficeUIFabric(string webResourceName, Microsoft.Crm.Application.Platform.Entity webResource)
        {
            if (webResourceName != null && webResourceName.ToLowerInvariant().EndsWith("office_ui_fabric_react.js"))
            {
                string content = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(webResource.InnerEntity.GetAttributeValue<string>("content")));



                string seek1 = ".prototype._getBoundedDateRange";
                string localvar = "";
                int i = content.IndexOf(seek1);
                {
                    // When seek1 is not found, IndexOf gives -1 and i becomes -2, so no call is
                    // inserted. The Alvirex script is still prepended.
                    i--;
                    if (i > 0)
                    {
                        while (i > 0 && content[i] != ',')
                        {
                            localvar = content[i] + localvar;
                            i--;
                        }

                        var l = content.Substring(0, i);
                        string r = content.Substring(i);
                        content = l + ",Alvirex.FixFabricCalendarDayControl(" + localvar + ")" + r;

                    }

                }
                
                content = ResourceFile.Alvirex + "\r\n" + content;

                webResource.InnerEntity["content"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(content));
            }
        }

    }

    /// <summary>
    /// Holds script text as static strings. DD is set from ResourceFile.DateRangeControl_FixUp when
    /// the class is first used.
    /// </summary>
    static class WebResourceFixUps
    {

        public static string DD = ResourceFile.DateRangeControl_FixUp
            ;
        /// <summary>
        /// The script runs only if MscrmControls.DateRangeControl exists and the culture is fa-IR.
        /// It saves GenerateStartEndDateForTimeFrame as $GenerateStartEndDateForTimeFrame and swaps
        /// in a version that builds month and quarter ranges from Persian year, month and day.
        /// Months look zero-based, since LastMonth wraps to 11. Example: with persianMonth 4,
        /// ThisQuarter gives m = 3*floor(4/3) = 3, so the range runs from month 3 day 1 to the last
        /// day of month 5. With m = 1, LastQuarter gives -3, which wraps to month 9 of the previous
        /// year.
        /// </summary>
        public static string DateRangeControl = @"
! function () {

    function fixDateRangeControl(DateRangeControl) {

        if (!DateRangeControl || !DateRangeControl.DateRangeInput)
            return false;
        if (typeof Sys === 'undefined' || typeof Sys.CultureInfo === 'undefined') {
            console.warn('Alvirex: An error occured while trying to fix DateRangeControl: Sys is undefined');
            return false;
        }
        if (typeof Date.$PersianCalendar == 'undefined') {
            throw 'PersianCalendar is undefined. We need Date.PersianCalendar for Persian Date calculation. PersianDate is expected to be defined in legacy.js';
            return false;
        }
        if (Sys.CultureInfo.CurrentCulture.name != 'fa-IR'){
            
            return true;
        }

        var DateRangeInput = DateRangeControl.DateRangeInput;
        var calendar = Date.$PersianCalendar;


        DateRangeInput.$GenerateStartEndDateForTimeFrame = DateRangeInput.GenerateStartEndDateForTimeFrame;
        DateRangeInput.GenerateStartEndDateForTimeFrame = function (timeFrame) {

            var SUNDAY = 6;
            var startDate = new Date,
                endDate = new Date;
            switch (timeFrame) {
                case 0:
                case DateRangeInput.Today:
                    endDate = startDate;
                    break;
                case 1:
                case DateRangeInput.Yesterday:
                    startDate.setDate(startDate.getDate() - 1), endDate = startDate;
                    break;
                case 2:
                case DateRangeInput.ThisWeek:
                    startDate.setDate(startDate.getDay() === SUNDAY ? startDate.getDate() : startDate.getDate() - startDate.getDay() - 1)
                    endDate = new Date(startDate.getTime());
                    endDate.setDate(startDate.getDate() + 6);
                    break;
                case 3:
                case DateRangeInput.LastWeek:
                    startDate.setDate(startDate.getDay() === SUNDAY ? startDate.getDate() - 6 : startDate.getDate() - startDate.getDay() - 6-1);
                    endDate = new Date(startDate.getTime());
                    endDate.setDate(startDate.getDate() + 6);
                    
                    
                    //startDate.setDate(startDate.getDay() === SUNDAY ? startDate.getDate() - 13 : startDate.getDate() - startDate.getDay() - 6), endDate.setDate(endDate.getDay() === SUNDAY ? endDate.getDate() - 7 : endDate.getDate() - endDate.getDay());
                    break;
                case 4:
                case DateRangeInput.ThisMonth:
                    var y = startDate.persianYear();
                    var m = startDate.persianMonth();
                    var d = startDate.persianDay();
                    startDate = Date.persianToDate(y, m, 1);
                    endDate = Date.persianToDate(y, m, calendar.daysInMonth(y, m));
                    endDate.setUTCHours(23,59,59);
                    break;
                case 5:
                case DateRangeInput.LastMonth:
                    var y = startDate.persianYear();
                    var m = startDate.persianMonth();
                    var d = startDate.persianDay();
                    m = m -1;
                    if (m < 0) {
                        y = y - 1;
                        m = 11;
                    }
                    startDate = Date.persianToDate(y, m, 1);
                    endDate = Date.persianToDate(y, m, calendar.daysInMonth(y, m));
                    endDate.setUTCHours(23,59,59);
                    //startDate.setDate(1), startDate.setMonth(startDate.getMonth() - 1), endDate.setDate(0);
                    break;
                case 6:
                case DateRangeInput.MonthToDate:
                    var y = startDate.persianYear();
                    var m = startDate.persianMonth();
                    var d = startDate.persianDay();
                    startDate = Date.persianToDate(y, m, 1);

                    // startDate.setDate(1);
                    break;
                case 7:
                case DateRangeInput.ThisQuarter:
                    var y = startDate.persianYear();
                    var m = startDate.persianMonth();
                    var d = startDate.persianDay();
                    m = 3 * Math.floor(m / 3);
                    startDate = Date.persianToDate(y, m, 1);
                    endDate = Date.persianToDate(y, m+2, calendar.daysInMonth(y, m+2));
                    endDate.setUTCHours(23,59,59);


//                   startDate.setDate(1), startDate.setMonth(3 * Math.floor(startDate.getMonth() / 3)), endDate.setDate(1), endDate.setMonth(startDate.getMonth() + 3), endDate.setDate(0);
                    break;
                case 8:
                case DateRangeInput.LastQuarter:
                    var y = startDate.persianYear();
                    var m = startDate.persianMonth();
                    var d = startDate.persianDay();
                    m = 3 * Math.floor(m / 3) - 3;
                    if (m<0){
                        m = 9;
                        y = y-1;
                    }
                    startDate = Date.persianToDate(y, m, 1);
                    endDate = Date.persianToDate(y, m+2, calendar.daysInMonth(y, m+2));
                    endDate.setUTCHours(23,59,59);
                    //startDate.setDate(1), startDate.setMonth(3 * Math.floor(startDate.getMonth() / 3) - 3), endDate.setDate(1), endDate.setMonth(startDate.getMonth() + 3), endDate.setDate(0), endDate.setFullYear(startDate.getFullYear())
            }
            return {
                StartDate: startDate,
                EndDate: endDate
            }
        }
        return true;


    };
    if (MscrmControls && MscrmControls.DateRangeControl) {

        try {
            if (fixDateRangeControl(MscrmControls.DateRangeControl))
                console.info(
                    'Alvirex: DateRangeControl successfully fixed. This should fix the DateRange filter of dashnoards in \'Power Apps\'')
            else
                console.warn(
                    'Alvirex: Failed to fix \'DateRangeControl\'. Persian date behavior of DateRange filter in Power Apps is undefined'
                )
        } catch (e) {
            console.error(
                'An error occured while trying to fix DateRangeControl. Persian date behavior of DateRange filter in Power Apps will remain undefined. Error: ', e)

        }

    }
}();

";

    }


    /// <summary>
    /// Rewrites a minified Fluent UI date-time script by matching exact text. Each TryFix method
    /// edits src in place and returns whether its pattern was found.
    /// </summary>
    class FluentUiDateTimeFixUp
    {

        /// <summary>
        /// Finds the function that starts with seekfor and ends at the first endof after it, then
        /// wraps it as the existing comment shows. On success it also prepends
        /// ResourceFile.Alvirex. If either marker is missing, src is unchanged and the result is
        /// false.
        /// </summary>
        static bool TryFixGetDayGrid(ref string src)
        {
            bool retVal = false;
            string newfn = "Alvirex.FixFulentUiDateTimeUtils_GetDayGrid(e,_o)";
            string seekfor = @"function(e){var t,n,r=e.selectedDate";



            string endof = @"!y||0===D,v.push(w)}return v}";
            int i;
            i = src.IndexOf(seekfor);
            if (i > -1)
            {
                var endi = src.IndexOf(endof, i);
                // IndexOf from i returns -1 or a position at or after i. The two markers start
                // with different characters, so endi > i means endof was found.
                if (endi > i)
                {
                    var t1 = src.Substring(0, i);
                    var t2 = src.Substring(endi + endof.Length);
                    // seekfor contains its own "{" right after "function(e)", so starto lands
                    // there. oldfn then begins with "{var t,n,r=e.selectedDate" and ends with
                    // "return v}".
                    var starto = src.IndexOf("{", i);
                    var endo = endi + endof.Length;
                    var oldfn = src.Substring(starto, endo - starto);

                    // The original body becomes an inner function _o, and the outer function
                    // returns the Alvirex replacement given e and _o. The result looks like
                    // "function(e){function _o(){var t,n,r=e.selectedDate...return v}return
                    // Alvirex.FixFulentUiDateTimeUtils_GetDayGrid(e,_o)}". _o still sees e through
                    // the closure.
                    oldfn = "function(e){function _o()" + oldfn + "return " + newfn + "}";

                    // t1 and t2 are the text before and after the matched span. The Alvirex script
                    // goes at the very start of the file, ahead of all of it.
                    src = ResourceFile.Alvirex + "\r\n" + t1 + oldfn + t2;

                    retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// After the si object literal, adds ",__si=" plus newfn, so the same declaration list also
        /// defines __si. Example: "...formatYear:function(e){return e.getFullYear().toString()}}"
        /// becomes "...toString()}},__si=Alvirex.FixFulentUiDateTimeUtils_FormatMonthYear_SI(si)".
        /// </summary>
        static bool TryFixGetSI(ref string src)
        {
            bool retVal = false;
            string newfn = "Alvirex.FixFulentUiDateTimeUtils_FormatMonthYear_SI(si)";
            string seekfor = @"si={formatMonthDayYear:function(e,t){return t.months[e.getMonth()]";
            string endof = @"formatYear:function(e){return e.getFullYear().toString()}}";

            // The check drops the "Alvirex." prefix and looks for the bare function name, which
            // only appears once the Alvirex script is in the source. TryFixGetDayGrid prepends
            // that script, so it must run before this method or this throws.
            if (!src.Contains(newfn.Replace("Alvirex.", "")))
            {
                throw new Exception($"Invalid source. We expect the source already contain '{newfn}'. This may only happen if 'Alvirex.js' is not injected or it is not correct version.");
            }

            var i = src.IndexOf(seekfor);
            if (i > -1)
            {
                // If endof is absent, endi is -1 and the Substring below throws
                // ArgumentOutOfRangeException. Fix catches this and leaves the resource unchanged.
                var endi = src.IndexOf(endof, i);

                var s = src.Substring(i, endi - i + endof.Length);
                // Replace changes every occurrence of s, not only the one found at i.
                src = src.Replace(s, s + ",__si=" + newfn);
                retVal = true;
            }

            return retVal;
        }



        static bool TryFixFormatYearInMonthCalendar(ref string src)
        {
            bool retVal = false;

            return retVal;
        }

        static bool TryFixCalendarMonth_OnClick(ref string src)
        {
            return true;
        }


        /// <summary>
        /// Swaps the minified month-select handler Y for one that passes the event and the closure
        /// variables f, o, N and H to the Alvirex function. Every occurrence of seek is replaced.
        /// Otherwise src stays as it was and the result is false.
        /// </summary>
        static bool TryFixCalendarMonth_onSelectMonth(ref string src)
        {
            string seek = "Y=function(e){var t,n;null===(n=(t=o).onHeaderSelect)||void 0===n||n.call(t),N(H(f,e),!0)}",
                   replace = "Y=function(e){Alvirex.FixCalendarMonth_onSelectMonth(e,f,o,N,H);}";

            // The replacement calls a Alvirex function, so the swap happens only if that name is
            // already in the source.
            if(src.Contains(seek) && src.Contains("FixCalendarMonth_onSelectMonth"))
            {
                src = src.Replace(seek,replace);
                return true;
                }
            return false;
        }

        /// <summary>
        /// Applies to names ending in "office_ui_date_time.js". The edited text is written back
        /// only when all three fixes succeed. Any exception, including bad Base64, is caught before
        /// the write, so the stored content stays as it was.
        /// </summary>
        public static void Fix(string webResourceName, Microsoft.Crm.Application.Platform.Entity webResource)
        {
            if (webResourceName != null && webResourceName.ToLowerInvariant().EndsWith("office_ui_date_time.js"))
            {
                bool ok = false;
                try
                {
                    string content = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(webResource.InnerEntity.GetAttributeValue<string>("content")));


                    // The order is fixed: TryFixGetDayGrid prepends the Alvirex script that the
                    // next two depend on. Because of &&, a false result stops the chain, and the
                    // resource keeps its original content.
                    ok = TryFixGetDayGrid(ref content) &&
                            TryFixGetSI(ref content) &&
                            TryFixCalendarMonth_onSelectMonth(ref content)
                    ;

                    if (ok)
                    {
                        webResource.InnerEntity["content"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(content));
                    }

                }
                catch (Exception)
                {
                }

            }


        }
    }


    /// <summary>
    /// A logger whose output methods all return without writing anything. Requires and Ensures
    /// still check their conditions and throw.
    /// </summary>
    public class NullLogger : Library.ILogger
    {

        private Type m_Type;

        public NullLogger(Type type)
        {
            m_Type = type;

        }

        /// <summary>
        /// The getter always returns null and the setter discards its value.
        /// </summary>
        public DRANOZA.ILogger Internal { get { return null; } set { } }

        /// <summary>
        /// The trace source name is ignored, and m_Type stays null for loggers built this way.
        /// </summary>
        public NullLogger(string tracesource)
        {

        }

        public virtual void Debug(string MethodName, string fmt, params object[] Params)
        {

            return;

        }

        public virtual void Error(string MethodName, string fmt, params object[] Params)
        {
            try
            {
                return;
            }
            catch { }

        }

        public virtual void Warning(string MethodName, string fmt, params object[] Params)
        {
            return;
        }

        public virtual void Start(string MethodName, string fmt, params object[] Params)
        {

            return;
        }

        public virtual void ReturnsWithError(string MethodName, string fmt, params object[] Params)
        {

            return;
        }

        public virtual void ReturnsOk(string MethodName, string fmt, params object[] Params)
        {

            return;
        }

        public virtual void ReturnsFail(string MethodName, string fmt, params object[] Params)
        {

            return;

        }

        public virtual void Returns(string MethodName, string fmt, string Message)
        {

            return;

        }

        public virtual void Informantion(string MethodName, string fmt, params object[] Params)
        {

            return;
        }

        public virtual void CriticalError(string MethodName, string fmt, params object[] Params)
        {

            return;
        }
        public virtual void CriticalInformation(string MethodName, string fmt, params object[] Params)
        {

            return;
        }

        public virtual void Talk(string MethodName, string fmt, params object[] Params)
        {

            return;
        }

        public virtual void Returns(bool result, string MethodName, string fmt, params object[] Params)
        {
            return;
        }

        /// <summary>
        /// The Format methods forward to the virtual methods with an empty method name, so a
        /// subclass that overrides Informantion, Debug, Warning or Error also receives these calls.
        /// </summary>
        public void InfoFormat(string fmt, params object[] Params)
        {
            Informantion("", fmt, Params);
        }

        public void DebugFormat(string fmt, params object[] Params)
        {
            Debug("", fmt, Params);
        }

        public void WarnFormat(string fmt, params object[] Params)
        {
            Warning("", fmt, Params);
        }

        public void ErrorFormat(string fmt, params object[] Params)
        {
            Error("", fmt, Params);
        }

        /// <summary>
        /// Throws ArgumentException when the condition is false. For example, Requires(false, "bad
        /// {0}", 5) throws with the message "bad 5".
        /// </summary>
        public void Requires(bool condition, string fmt, params object[] args)
        {
            if (!condition) throw new ArgumentException(String.Format(fmt, args));
        }

        /// <summary>
        /// Works the same as Requires but throws InvalidProgramException, which marks a failed
        /// postcondition rather than a bad argument.
        /// </summary>
        public void Ensures(bool condition, string fmt, params object[] args)
        {
            if (!condition) throw new InvalidProgramException(String.Format(fmt, args));
        }
    }



    /// <summary>
    /// Patches the Fabric React script for names ending in "office_ui_fabric_react.js".
    /// </summary>
    class OfficeUIFarbricFixup
    {
        public static void Fix(string webResourceName, Microsoft.Crm.Application.Platform.Entity webResource)
        {
            bool ok = false;
            if (webResourceName != null && webResourceName.ToLowerInvariant().EndsWith("office_ui_fabric_react.js"))
            {
                // Decoding happens outside the try, so bad Base64 reaches RetrieveWebResource's
                // catch and the entity is not written.
                string content = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(webResource.InnerEntity.GetAttributeValue<string>("content")));

                try
                {
                    // Because of &&, Fix_SetMonth runs only if Fix_GetWeeks found its pattern.
                    ok = Fix_GetWeeks(ref content) && Fix_SetMonth(ref content);
                }
                catch (Exception)
                {
                }

                // The content is written back whatever ok is. Any edits made through ref before a
                // failure are kept.
                webResource.InnerEntity["content"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(content));
            }
        }

        /// <summary>
        /// Finds the identifier just before ".prototype._getBoundedDateRange" and inserts an
        /// Alvirex call that takes it. Example: for "...,abc.prototype._getBoundedDateRange", the
        /// backward walk collects "abc" and stops at the comma.
        /// </summary>
        static bool Fix_GetWeeks(ref string content)
        {
            bool retVal = false;
            string seek1 = ".prototype._getBoundedDateRange";
            string localvar = "";
            int i = content.IndexOf(seek1);
            // Stepping back one puts i on the last character of the identifier. If seek1 is
            // absent, i becomes -2 and the block is skipped.
            i--;
            if (i > 0)
            {
                // The walk stops at a comma or at index 0. With no comma before the name,
                // content[0] is not collected and l is empty.
                while (i > 0 && content[i] != ',')
                {
                    localvar = content[i] + localvar;
                    i--;
                }

                var l = content.Substring(0, i);
                string r = content.Substring(i);
                // r starts at the comma, so the text becomes
                // "...,Alvirex.FixFabricCalendarDayControl(abc),abc.prototype...". The call
                // becomes one more item in the existing comma expression.
                content = l + ",Alvirex.FixFabricCalendarDayControl(" + localvar + ")" + r;
                retVal = true;
            }

            // The Alvirex script is prepended even when no match was found and false is returned.
            content = ResourceFile.Alvirex + "\r\n" + content;
            return retVal;
        }

        /// <summary>
        /// The result is true only when "r(Pu(n,e)" occurs beyond index 0. Every occurrence becomes
        /// "r(Alvirex.Fix_Office_UI_Fabric_SetMonth(Pu,n,e)", which hands Pu over as a function
        /// together with its original arguments.
        /// </summary>
        static bool Fix_SetMonth(ref string content)
        {
            bool retVal = content != null && content.IndexOf("r(Pu(n,e)") > 0;
            content = content.Replace("r(Pu(n,e)", "r(Alvirex.Fix_Office_UI_Fabric_SetMonth(Pu,n,e)");
            return retVal;
        }
    }
}

namespace DRANOZA.Alvirex.BeldeTo
{
    /// <summary>
    /// Shared logging helpers. Instance is a single static object, and m_logonce records which
    /// method names have already been logged.
    /// </summary>
    internal class Utils
	{
        public const string EventSourceName = "Alvirex.BeldeTo";
        public static Utils Instance = new Utils();
        static Dictionary<string, bool> m_logonce = new Dictionary<string, bool>();

        private static ILogger _logger;
        



        /// <summary>
        /// Returns the logger that EVLogManager gives for the type under the "Alvirex.BeldeTo"
        /// event source. Unlike the private overload, nothing is cached here.
        /// </summary>
        public ILogger GetLogger(Type type)
        {
            return EVLogManager.GetLogger(type, EventSourceName);
        }

        /// <summary>
        /// Logs a method name the first time it is seen and then records it. Later calls with the
        /// same name write nothing for as long as the static dictionary lives.
        /// </summary>
        private static void LogMethodHitOnce(string methodName)
        {
            if (!m_logonce.ContainsKey(methodName))
            {
                GetLogger().CriticlaInfoFormat("'{0}' Hit. This indicates that this method is successfully BlueRided.", methodName);
                m_logonce.Add(methodName, true);
            }
        }

        /// <summary>
        /// Creates the Utils logger on first use and returns the cached one after that.
        /// </summary>
        private static ILogger GetLogger()
        {
            if (_logger == null)
            {
                _logger = EVLogManager.GetLogger(typeof(Utils), EventSourceName);
            }

            return _logger;
        }
    }


    /// <summary>
    /// Wraps an EventLogEntry. Every property except Time and Entry calls Parse, which splits the
    /// message once and caches the parts in model.
    /// </summary>
    class LogEntry : ILogEntry
    {
        private global::System.Diagnostics.EventLogEntry l;

        public global::System.Diagnostics.EventLogEntry Entry
        {
            get
            {
                return this.l;
            }
            private set
            {
                this.l = value;
            }
        }

        private Model model;

        /// <summary>
        /// Expects messages like "[w3wp(4120)]My.Logger -&gt; started". Tracing that example: i is
        /// the first space, j = 11 and ini = 5, ine = 10. That gives ProcessId 4120, Process "w3wp"
        /// and LoggerName "My.Logger". Message becomes " started", because the space after "-&gt;"
        /// is not trimmed again.
        /// </summary>
        private Model Parse()
        {
            if (model == null)
            {
                model = new Model();
                //level
                model.Level = (LogLevel)(Entry.EventID);
                if (Entry != null && Entry.Message != null)
                {
                    int i = Entry.Message.IndexOf(" ");
                    // With no space, or one at index 0, the whole message is kept and LoggerName
                    // stays null.
                    if (i > 0)
                    {
                        model.LoggerName = Entry.Message.Substring(0, i);
                        var j = model.LoggerName.IndexOf("]");
                        if (j > 0)
                        {
                            var mname = model.LoggerName.Substring(0, j);
                            var ini = mname.IndexOf("(");
                            var ine = mname.IndexOf(")");
                            if (ini > 0 && ine > ini)
                            {
                                string spid = mname.Substring(ini + 1, ine - ini - 1);
                                    model.tmp = spid;
                                    int pid = 0;
                                // TryParse leaves pid at 0 when the text is not a number. tmp
                                // keeps the raw text between the brackets.
                                int.TryParse(spid, out pid);
                                model.ProcessId = pid;
                            }

                            // When mname has no "(", Process keeps mname as it is, with its
                            // leading "[" and original case.
                            model.Process = ini > 0 ? mname.Substring(1, ini - 1).ToLowerInvariant() : mname;
                            model.LoggerName = model.LoggerName.Substring(j + 1, model.LoggerName.Length - j - 1);
                        }
                        model.Message = Entry.Message.Substring(i, Entry.Message.Length - i);
                        }
                    else
                    {
                        model.Message = Entry.Message;
                        }

                        // Leading and trailing whitespace is trimmed before the "->" prefix is
                        // stripped.
                        model.Message = model.Message.Trim();
                        if (model.Message.StartsWith("->"))
                        {
                            model.Message = model.Message.Substring(2, model.Message.Length-2);
                        }
                }

            }
            return model;
        }
            public string Message
            {
                get
                {
                    return Parse().Message;
                }
            }



            public LogLevel Level
            {
                get
                {

                    return Parse().Level;
                }
            }

            public string Process
            {

                get
                {
                    return Parse().Process;
                }
            }

            public int ProcessId
            {

                get
                {
                    return Parse().ProcessId;
                }
            }
        /// <summary>
        /// Holds the parsed parts of one message. Fields stay null or zero when their part is not
        /// found.
        /// </summary>
        private class Model
        {

            public string Message;

            public string Process;
            public int ProcessId;
            public string LoggerName;
            public LogLevel Level;
            public string tmp;
        }
        public string LoggerName
        {
            get
            {
                return Parse().LoggerName;
            }
        }

        internal LogEntry(global::System.Diagnostics.EventLogEntry entry)
        {
            Entry = entry;
        }

        /// <summary>
        /// Time comes straight from the wrapped entry and does not trigger parsing.
        /// </summary>
        public DateTime Time
        {
            get
            {
                return Entry.TimeGenerated;
            }
        }
    }

}
