/*
 * Applies the latest date-utility patch through SPDateUtilsHelper on commit and removes it on
 * rollback. Each time the helper is called once with false and once with true. Verification
 * reports healthy without checking anything.
 */
using DRANOZA.Alvirex.Saga;

namespace DRANOZA.Alvirex.SharePoint.Installation.Saga
{
    /// <summary>
    /// نصب کننده تصحیح تقویم شمسی
    /// </summary>
    class DateUtilsJsFixUpSaga : InstallationSagaBase
    {
        /// <summary>
        /// Logger
        /// </summary>
        protected static ILogger log = GNExtensions.GetLogger(typeof(HeroWebPartSaga));

        /// <summary>
        /// سازنده پیش فرض
        /// </summary>
        /// <param name="options"></param>
        public DateUtilsJsFixUpSaga(InstallationOptions options, ISharePointModuleContext context) : base(options, context)
        {
            Name = "SPDateUtils";
            DisplayName = "";
            Description = "";
        }
        protected override bool OnCommit(SagaExecutionContext context = null, InstallationOptions options = null)
        {
            // The two variants are patched in turn. An exception from the helper is not caught
            // here, so it leaves the second call unmade and propagates to the caller.
            var helper = new SPDateUtilsHelper(Context);
            helper.OverrideWithLatestPatch(false);
            helper.OverrideWithLatestPatch(true);
            
            return true;
        }

        protected override bool OnRollback(SagaExecutionContext context = null, InstallationOptions options = null)
        {
            // Rollback undoes the same two variants in the same order as commit.
            var helper = new SPDateUtilsHelper(Context);
            helper.UnOverrideWithLatestPatch(false);
            helper.UnOverrideWithLatestPatch(true);

            return true;
        }

        protected override bool OnVerify(SagaExecutionContext context = null, InstallationOptions options = null)
        {
            return true;
        }


    }
}
