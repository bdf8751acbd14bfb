namespace DRANOZA.Alvirex.Office
{
    public interface IAddinRegistryHelper
    {
        bool IsWritable { get; }
        string Path { get; }
        bool IsCurrentUser { get; }
        bool IsOpen { get; }
        object GetValue(string key);
        T GetValue<T>(string key);
        bool HasValue(string key);
        void SetValue(string name, object value);
        bool TrySetValue<T>(string name, T value, bool throwIfFailed = false);
        string FriendlyName { get; set; }
        bool TrySetFriendlyName(string value);
        string Description { get; set; }
        bool TrySetDescription(string value);
        AddinLoadBehaviour LoadBehavior { get; set; }
        bool TrySetLoadBehaviour(AddinLoadBehaviour value);
        AddinLoadBehaviour ForceLoadBehavior { get; set; }
        bool TrySetLoadForceBehaviour(AddinLoadBehaviour value);
        IAddinRegistryHelper Refresh();
    }
}
