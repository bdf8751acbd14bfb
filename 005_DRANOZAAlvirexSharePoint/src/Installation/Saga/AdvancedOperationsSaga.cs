/*
 * Builds a composite installation step out of optional fixes. Configure lets the caller fill in
 * the private AdvancedOperationsOptions and then adds one child action for each enabled flag,
 * checked in this order: rebuild of JS files, date utilities, ProjectServerQueueOverridesSaga,
 * AdvancedFilterSaga. The children get the base Options and Context, not the advanced options, so
 * those flags only decide which children exist. If Configure is never called, no child action is
 * added.
 */
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.SharePoint.Localization;
using System;

namespace DRANOZA.Alvirex.SharePoint.Installation.Saga
{
    /// <summary>
    /// نصب کننده برخی عملیات پیشرفته
    /// </summary>
    class AdvancedOperationsSaga : InstallationSagaBase, IAdvancedOperationsSaga, ISagaActionEx<InstallationOptions>
    {

        /// <summary>
        /// Logger
        /// </summary>
        protected static ILogger log = GNExtensions.GetLogger(typeof(AdvancedOperationsSaga));

        /// <summary>
        /// سازنده پیش فرض
        /// </summary>
        /// <param name="options"></param>
        public AdvancedOperationsSaga(InstallationOptions options, ISharePointModuleContext context) : base(options, context)
        {
            Name = "AdvancedOperations";
            DisplayName = "عملیات پیشرفته";
            Description = "انجام برخی عملیات پیشرفته برای موارد و مشکلات خاص";
        }

        /// <summary>
        /// تنظیمات و سازنده
        /// </summary>
        /// <param name="configure"></param>
        /// <returns></returns>
        public IAdvancedOperationsSaga Configure(Action<AdvancedOperationsOptions> configure)
        {
            // A null delegate fails the is test and is skipped, and the flags then keep whatever
            // values a new AdvancedOperationsOptions starts with.
            if (configure is Action<AdvancedOperationsOptions>) configure(this.options);

            if (options.RebuildJsFiles)
            {
                // The localization build saga is requested with BuildJsFiles,
                // BuildNextSPClientJSFiles and Deploy all set, and it is added as a single child
                // action.
                AddAction(Context.GetService<ILocalizationApplication>().GetBuildSaga(new Localization.LocalizationBuildOptions
                {
                    BuildJsFiles = true,
                    BuildNextSPClientJSFiles = true,
                    Deploy = true
                }));
            }
            if (options.DateUtils)
            {
                AddAction(new Saga.DateUtilsJsFixUpSaga(Options, Context));
            }
            if (options.AddProjectServerQueueningOverrides)
            {
                AddAction(new Saga.ProjectServerQueueOverridesSaga(Options, Context));
            }
            if (options.SPB_AdvancedFilter)
            {
                AddAction(new Saga.AdvancedFilterSaga(Options, Context));
            }


            // The same instance is returned, so Configure can be chained.
            return this;
        }

        protected override bool OnCommit(SagaExecutionContext context = null, InstallationOptions options = null)
        {
            return base.OnCommit(context, options);
        }

        /// <summary>
        /// عملیات پیشرفته
        /// </summary>
        private AdvancedOperationsOptions options = new AdvancedOperationsOptions();

    }
}
