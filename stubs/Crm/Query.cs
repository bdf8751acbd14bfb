// Stand-in for the Dynamics CRM server's query engine (Microsoft.Crm.Query): the SQL select
// strategy members the BeldeTo date hooks call, directly or by reflection, working in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Crm.BusinessEntities;
using Microsoft.Crm.Caching;
using Microsoft.Xrm.Sdk.Query;

namespace Microsoft.Crm.Query
{
    /// <summary>The part a date grouping takes; its name is the SQL DATEPART part.</summary>
    public enum DateTimeGroupingType
    {
        Day,
        Week,
        WeekOfYear,
        Month,
        Quarter,
        Year,
        FiscalPeriod,
        FiscalYear
    }

    public class DateTimeGroupingInfo
    {
        public bool UseUserTimeZone { get; set; }
        public DateTimeGroupingType GroupingType { get; set; }
    }

    /// <summary>A column of an entity (by its table alias) in a query, with its date grouping.</summary>
    public class AttributeExpression
    {
        public AttributeExpression(string tableAlias, string attribute)
        {
            TableAlias = tableAlias;
            Attribute = attribute;
            DateTimeGroupingInfo = new DateTimeGroupingInfo();
        }

        public string TableAlias { get; private set; }
        public string Attribute { get; private set; }
        public DateTimeGroupingInfo DateTimeGroupingInfo { get; set; }
    }

    public class SecuredAttributeJoinInfo
    {
    }

    public enum SecuredAttributeJoinType
    {
        Inner,
        RecordOnly
    }

    public enum SecuredAttributeRetrieveBehavior
    {
        Default
    }

    public class ParameterValueAndType
    {
        public ParameterValueAndType(object value, bool isUnicode)
        {
            Value = value;
            IsUnicode = isUnicode;
        }

        public object Value { get; private set; }
        public bool IsUnicode { get; private set; }
    }

    /// <summary>Builds the SQL of a query for one caller.</summary>
    public class CrmSqlSelectCommandStrategy
    {
        /// <summary>Standard names of the CRM time zone codes the stand-in knows.</summary>
        static readonly Dictionary<int, string> TimeZoneStandardNames = new Dictionary<int, string>
        {
            { 4, "Pacific Standard Time" },
            { 35, "Eastern Standard Time" },
            { 85, "GMT Standard Time" },
            { 160, "Iran Standard Time" }
        };

        ExecutionContext _context;
        bool _inLinkEntity;
        bool _processingCondition;
        AttributeExpression _currentAttributeExpression;
        Dictionary<string, ParameterValueAndType> _parameters = new Dictionary<string, ParameterValueAndType>();

        public CrmSqlSelectCommandStrategy(ExecutionContext context)
        {
            _context = context;
        }

        public enum DateTimePart
        {
            DateTimeMinute,
            DateTimeHour,
            DateTimeDay,
            DateTimeWeek,
            DateTimeMonth,
            DateTimeYear,
            Minute = DateTimeMinute,
            Hour = DateTimeHour,
            Day = DateTimeDay,
            Week = DateTimeWeek,
            Month = DateTimeMonth,
            Year = DateTimeYear
        }

        public SecuredAttributeRetrieveBehavior SecuredAttributeRetrieveBehavior { get; set; }

        public Guid CallerId
        {
            get { return _context.Caller; }
        }

        public IDictionary<string, ParameterValueAndType> Parameters
        {
            get { return _parameters; }
        }

        object SecuredAttributesWrapper
        {
            get { return null; }
        }

        public static DateTimePart GetDateTimePart(ConditionOperator conditionOperator)
        {
            switch (conditionOperator)
            {
                case ConditionOperator.OlderThanXMinutes:
                    return DateTimePart.DateTimeMinute;
                case ConditionOperator.LastXHours:
                case ConditionOperator.NextXHours:
                case ConditionOperator.OlderThanXHours:
                    return DateTimePart.DateTimeHour;
                case ConditionOperator.Today:
                case ConditionOperator.Yesterday:
                case ConditionOperator.Tomorrow:
                case ConditionOperator.Last7Days:
                case ConditionOperator.Next7Days:
                case ConditionOperator.LastXDays:
                case ConditionOperator.NextXDays:
                case ConditionOperator.OlderThanXDays:
                    return DateTimePart.DateTimeDay;
                case ConditionOperator.LastWeek:
                case ConditionOperator.ThisWeek:
                case ConditionOperator.NextWeek:
                case ConditionOperator.LastXWeeks:
                case ConditionOperator.NextXWeeks:
                case ConditionOperator.OlderThanXWeeks:
                    return DateTimePart.DateTimeWeek;
                case ConditionOperator.LastMonth:
                case ConditionOperator.ThisMonth:
                case ConditionOperator.NextMonth:
                case ConditionOperator.LastXMonths:
                case ConditionOperator.NextXMonths:
                case ConditionOperator.OlderThanXMonths:
                    return DateTimePart.DateTimeMonth;
                case ConditionOperator.LastYear:
                case ConditionOperator.ThisYear:
                case ConditionOperator.NextYear:
                case ConditionOperator.LastXYears:
                case ConditionOperator.NextXYears:
                case ConditionOperator.OlderThanXYears:
                    return DateTimePart.DateTimeYear;
                default:
                    throw new CrmException("Condition operator not a date operator", -2147220989);
            }
        }

        /// <summary>Steps from the context date the operator means (Last = -1, This = 0, Next = 1, X from the value).</summary>
        public static int GetDiff(ConditionOperator conditionOperator, ArrayList values)
        {
            switch (conditionOperator)
            {
                case ConditionOperator.Today:
                case ConditionOperator.ThisWeek:
                case ConditionOperator.ThisMonth:
                case ConditionOperator.ThisYear:
                    return 0;
                case ConditionOperator.Yesterday:
                case ConditionOperator.LastWeek:
                case ConditionOperator.LastMonth:
                case ConditionOperator.LastYear:
                    return -1;
                case ConditionOperator.Tomorrow:
                case ConditionOperator.NextWeek:
                case ConditionOperator.NextMonth:
                case ConditionOperator.NextYear:
                    return 1;
                case ConditionOperator.Last7Days:
                    return -7;
                case ConditionOperator.Next7Days:
                    return 7;
                case ConditionOperator.NextXHours:
                case ConditionOperator.NextXDays:
                case ConditionOperator.NextXWeeks:
                case ConditionOperator.NextXMonths:
                case ConditionOperator.NextXYears:
                    return Convert.ToInt32(values[0], CultureInfo.InvariantCulture);
                case ConditionOperator.LastXHours:
                case ConditionOperator.LastXDays:
                case ConditionOperator.LastXWeeks:
                case ConditionOperator.LastXMonths:
                case ConditionOperator.LastXYears:
                case ConditionOperator.OlderThanXMinutes:
                case ConditionOperator.OlderThanXHours:
                case ConditionOperator.OlderThanXDays:
                case ConditionOperator.OlderThanXWeeks:
                case ConditionOperator.OlderThanXMonths:
                case ConditionOperator.OlderThanXYears:
                    return -Convert.ToInt32(values[0], CultureInfo.InvariantCulture);
                default:
                    throw new CrmException("Condition operator not a date operator", -2147220989);
            }
        }

        /// <summary>The first day of the week holding the date, by the current culture's first day of week.</summary>
        public static DateTime GetWorkWeekStartDate(DateTime date, OrganizationContext context)
        {
            var first = (int)Microsoft.Crm.Application.Utility.CrmCultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            var back = ((int)date.DayOfWeek - first + 7) % 7;
            return date.Date.AddDays(-back);
        }

        string GetParentTableNameOrAlias(AttributeExpression attributeExpression)
        {
            return attributeExpression.TableAlias;
        }

        string GetTimeZoneStandardName(int timeZoneCode)
        {
            string name;
            return TimeZoneStandardNames.TryGetValue(timeZoneCode, out name) ? name : null;
        }

        string GetReferenceToAttributeWithTableAlias(string attribute, string tableAlias)
        {
            return string.Format(CultureInfo.InvariantCulture, "[{0}].[{1}]", tableAlias, attribute);
        }

        /// <summary>The SQL CLR conversion functions take a time zone standard name; without one the SQL functions are used.</summary>
        bool UseSqlClrFunctions(IOrganizationSettings settings, string timeZoneStandardName)
        {
            return !string.IsNullOrEmpty(timeZoneStandardName);
        }

        string AddParameterWithName(string name, ParameterValueAndType value)
        {
            _parameters[name] = value;
            return "@" + name;
        }

        /// <summary>No field-level security is set up here, so the column is read as it is.</summary>
        string GetFieldLevelSecuritySql(string attribute, string tableAlias, string reference, SecuredAttributeJoinType joinType,
            Dictionary<Guid, SecuredAttributeJoinInfo> securedAttributeJoins, ExecutionContext context,
            SecuredAttributeRetrieveBehavior behavior, bool inLinkEntity, bool processingCondition,
            AttributeExpression currentAttributeExpression, Dictionary<string, ParameterValueAndType> parameters,
            Guid callerId, object securedAttributesWrapper, bool forOrderBy)
        {
            return reference;
        }
    }
}
