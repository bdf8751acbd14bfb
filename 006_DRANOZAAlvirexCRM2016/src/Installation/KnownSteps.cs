/*
 * Pairs a step's internal name with its display text, success message and item name, and keeps
 * shared step descriptors as static fields.
 */
namespace DRANOZA.Alvirex.CRM2016.Installation
{
    using Microsoft.Crm.Sdk.Messages;
    using Microsoft.Xrm.Sdk;
    
    
    public class StepInfo
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string SuccessMesssage { get; set; }
        public string ItemName { get; set; }

        public StepInfo(string name, string displayName, string successMessage, string itemName)
        {
            Name = name;
            DisplayName = displayName;
            SuccessMesssage = successMessage;
            ItemName = itemName;
        }

    }

    public class KnownSteps
    {
        /// <summary>
        /// Its display, success and item strings are all empty.
        /// </summary>
        public static StepInfo ProcessAssembly = new StepInfo("ProcessAssembly", "", "", "");



    }
}
