using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Controls;
using Xunit;

namespace DRANOZA.Parnian.Tests.Library
{
    public class LicenceTests
    {
        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
        }

        [Fact]
        public void GenerateWritesTheMachineBoundRequest()
        {
            var form = new LicenseManagementForm(new TestModule("CRM2016"));
            Field<TextBox>(form, "txtCompanyNameInsert").Text = "Company";
            Field<TextBox>(form, "txtEmailInsert").Text = "someone@example.com";
            Assert.True((bool)Call(form, "ValidateInputData"));

            var request = (LicenseFile)Call(form, "BuildLicenseFile");
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            Call(form, "CreateXMLFile", request, file);

            LicenseFile read;
            using (var r = new StreamReader(file))
                read = (LicenseFile)new XmlSerializer(typeof(LicenseFile)).Deserialize(r);
            Assert.Equal("CRM2016", read.ModuleName);
            Assert.Equal("Company", read.CompanyName);
            Assert.Equal(GlobalInsance.Default.NativeLibraryServices.GetCurrentMachineCPUID(0), read.CpuID);
            Assert.False(string.IsNullOrEmpty(read.CpuID));
            Assert.Equal(DateTime.MaxValue, read.ExepirationDate);
            File.Delete(file);
        }

        [Fact]
        public void GenerateRefusesMissingOrMalformedFields()
        {
            var form = new LicenseManagementForm(new TestModule());
            Field<TextBox>(form, "txtCompanyNameInsert").Text = " ";
            Field<TextBox>(form, "txtEmailInsert").Text = "someone@example.com";
            Assert.False((bool)Call(form, "ValidateInputData"));
            Field<TextBox>(form, "txtCompanyNameInsert").Text = "Company";
            Field<TextBox>(form, "txtEmailInsert").Text = "not-an-address";
            Assert.False((bool)Call(form, "ValidateInputData"));
        }

        [Fact]
        public void BrowsedFilesAndModulesAreRefusedByTheNativeLibrary()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            GlobalInsance.Default.LibraryServices.GetUtility().CreateLicenseXMLFile("CRM2016", file);
            Assert.True(NativeLibraryHelper.IsAlvirexLibraryAvailable);
            Assert.False(NativeLibraryHelper.CheckLicense("CRM2016", file));
            Assert.False(NativeLibraryHelper.CheckLicense("CRM2016"));
            Assert.False(GlobalInsance.Default.NativeLibraryServices.CheckLicense("CRM2016", "key", true, true, true, "dongle-host", true));

            var form = new LicenseManagementForm(new TestModule("CRM2016"));
            form.Show();
            Application.DoEvents();
            Assert.False(form._islicensed);
            form.Close();
            File.Delete(file);
        }
    }
}
