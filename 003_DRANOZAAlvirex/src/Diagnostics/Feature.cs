/*
 * Base for features that supply diagnostic steps; the public GetDiaognosticSteps returns whatever
 * the subclass's protected method builds.
 */
using System.Collections.Generic;

namespace DRANOZA.Alvirex.Diagnostics
{
    public abstract class Feature : IFeature
    {
        protected abstract List<IDiagnosticStep> _GetDiaognosticSteps();

        #region IFeature Members

        public List<IDiagnosticStep> GetDiaognosticSteps()
        {
            return _GetDiaognosticSteps();
        }

        #endregion
    }
}
