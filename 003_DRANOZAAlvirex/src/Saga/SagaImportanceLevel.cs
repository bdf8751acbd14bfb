namespace DRANOZA.Alvirex.Saga
{
    public enum SagaImportanceLevel
    {
        /// <summary>
        /// Mandatory is 0, so it is the default for a new action.
        /// </summary>
        Mandatory = 0,
        Optional = 1,
        // Names used by the modules: a critical step is mandatory, a warning one optional.
        Critical = Mandatory,
        Warning2 = Optional,
        Information = 2
    }
}
