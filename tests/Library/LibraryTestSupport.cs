using System;
using System.Collections.Generic;
using DRANOZA.Alvirex.Library;

namespace DRANOZA.Parnian.Tests.Library
{
    /// <summary>A module with a name only, to hand to the screens and pages.</summary>
    internal class TestModule : BaseParnianModule
    {
        public TestModule(string name = "TESTMODULE")
        {
            _Name = name;
            _DisplayName = "Test module";
        }
    }

    /// <summary>Keeps what the library writes through its method-name logger.</summary>
    internal class CaptureLogger : NullLogger
    {
        public readonly List<string> Lines = new List<string>();

        public CaptureLogger() : base(typeof(CaptureLogger)) { }

        public override void Talk(string MethodName, string fmt, params object[] Params)
        {
            Lines.Add(Params == null || Params.Length == 0 ? fmt : string.Format(fmt, Params));
        }

        public override void Error(string MethodName, string fmt, params object[] Params)
        {
            Lines.Add("ERROR " + string.Format(fmt, Params));
        }

        public override void ReturnsWithError(string MethodName, string fmt, params object[] Params)
        {
            Lines.Add("ERROR " + string.Format(fmt, Params));
        }

        public string Text { get { return string.Join("\n", Lines.ToArray()); } }
    }

    /// <summary>A static method for ExecuteMethod to find.</summary>
    public static class ExecuteMethodTarget
    {
        public static string LastArgument;

        public static void Remember(string argument)
        {
            LastArgument = argument;
        }
    }
}
