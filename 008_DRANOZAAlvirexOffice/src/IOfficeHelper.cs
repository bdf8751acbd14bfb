using System;
using System.Diagnostics;

namespace DRANOZA.Alvirex.Office
{
    public interface IOfficeHelper
    {
        bool RegisterParnianAddin(OfficeApplicationNames ApplicationName, bool CurrentuserOnly);
        bool UnregisterParnianAddin(OfficeApplicationNames ApplicationName, bool CurrentUserOnly);
        bool IsParnianAddinRegistered(OfficeApplicationNames ApplicationName, bool CurrentuserOnly);
        bool IsParnianAddinRegistered(OfficeApplicationNames ApplicationName);
        bool IsOffice64 { get; }
        bool IsOfficeApplicationInsatlled(OfficeApplicationNames ApplicationName, OfficeApplicationVersions Versin);
        bool IsOfficeInstalled(OfficeApplicationVersions version);
        OfficeApplicationNames GetNameFromString(string str);
        Process CreateProcess(OfficeApplicationNames ApplicationName, OfficeApplicationVersions Version);
        Process GetProcess(OfficeApplicationNames ApplicationName, OfficeApplicationVersions Version);
        IOfficeApplicationHelper GetAddinHelper(OfficeApplicationNames name, OfficeApplicationVersions version, Bitness bitness);
        IOfficeApplicationHelper[] GetAll(Func<IOfficeApplicationHelper, bool> selector = null);
        IOfficeApplicationHelper[] GetAllInstalled();
    }
}
