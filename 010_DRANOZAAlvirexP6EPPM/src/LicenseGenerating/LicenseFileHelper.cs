using System;
using System.IO;
using System.Xml.Serialization;

using DRANOZA.Alvirex.Library;

namespace DRANOZA.Alvirex.LicenseGenerating {
    /// <summary>
    /// Builds the raw (unsigned) licence request of 011's CREATELICENSE, bound to this machine as
    /// LicenseManagementForm builds it.
    /// </summary>
    public static class LicenseFileHelper {
        public static LicenseFile BuildLicenseFile(string moduleName, string company, string email) {
            var licenseFile = new LicenseFile();
            licenseFile.CpuID = GlobalInsance.Default.NativeLibraryServices.GetCurrentMachineCPUID(0);
            licenseFile.ModuleName = moduleName;
            licenseFile.CompanyName = company;
            licenseFile.Email = email;
            licenseFile.ComputerName = Environment.MachineName;
            licenseFile.CreateDate = DateTime.Now;
            licenseFile.ExepirationDate = DateTime.MaxValue;
            licenseFile.MacAddress = LicenseManagement.GetMACAddress();
            licenseFile.UUIDMainBoard = LicenseManagement.GetUUID();
            licenseFile.HDDSerialNumber = LicenseManagement.GetHDDSerial();
            licenseFile.AlgorithmID = 0;
            return licenseFile;
        }

        public static string Serialize(LicenseFile license) {
            using (var writer = new StringWriter()) {
                new XmlSerializer(typeof(LicenseFile)).Serialize(writer, license);
                return writer.ToString();
            }
        }
    }
}
