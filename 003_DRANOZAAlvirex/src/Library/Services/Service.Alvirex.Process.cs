/*
 * Reads named values out of a block of text laid out as "Name=value" entries, where each value
 * ends at a carriage return, line feed, tab or the end of the text. Every property and method goes
 * through GetInfo, which searches the stored text again on each call, and nothing is cached.
 * Indexed entries "Mock#n" and "Status#n" are read together as a list of mock statuses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;

namespace DRANOZA.Alvirex.Library.Services
{
    public class ParnianProcessRemoteInfo
    {           
        public string InfoText { get; private set; }
        public ParnianProcessRemoteInfo(string info)
        {
            InfoText = info;
        }
        /// <summary>
        /// Finds the first case-insensitive match of "InfoName=" anywhere in the text and copies
        /// characters until a terminator or the end. Example: with "Process Name=app\r\nProcess
        /// ID=42\tX=1", GetInfo("process id") returns "42". Returns an empty string when the key is
        /// absent, never null.
        /// </summary>
        public string GetInfo(string InfoName)
        {
            string findText = string.Format( "{0}=",InfoName);
            string value = "";
            int index = InfoText.IndexOf(findText, StringComparison.InvariantCultureIgnoreCase);
            if (index > -1)
            {
                index += findText.Length;
                int i = index;
                while (i < InfoText.Length)
                {
                    // The character right after "=" is always appended before any terminator
                    // check.
                    value += InfoText[i];
                    i++;
                    if (i >= InfoText.Length || InfoText[i] == '\r' || InfoText[i] == '\n' || InfoText[i] == '\t')
                        break;
                }
            }

            return value;
        }
        public string Name
        {
            get { return GetInfo("Process Name"); }
        }
        public string ProcessIdString
        {
            get 
            {
                return GetInfo("Process ID");
            }
        }
        public string FilePath
        {
            get
            {
                return GetInfo("Process File");
            }
        }
        public string LibraryVersion
        {
            get
            {
                return GetInfo("LibraryVersion");
            }
        }
        public string LibraryLocation
        {
            get
            {
                return GetInfo("LibraryLocation");
            }
        }
        public string ActiveModule
        {
            get
            {
                // Trimming means a value of only spaces counts as empty, so IsActivated is false
                // for it.
                return GetInfo("ActiveModule")?.Trim();
            }
        }


        public string BeldeTo
        {
            get
            {
                return GetInfo("BeldeTo");
            }
        }
        public string FileName
        {
            get
            {
                // An empty or missing path is returned unchanged rather than passed to
                // Path.GetFileName.
                return string.IsNullOrEmpty(FilePath) ? FilePath : Path.GetFileName(FilePath);
            }
        }
        public int ProcessId
        {
            get
            {
                int id = 0;
                // A missing or non-numeric ID gives -1, never the initial 0.
                return int.TryParse(ProcessIdString, out id) ? id : -1;
            }            
        }

        /// <summary>
        /// Counts consecutive non-empty "Mock#n" entries from 0 and stops at the first gap, so
        /// "Mock#0" and "Mock#2" alone give 1. If indices 0 through 29 are all present, the loop
        /// ends and 0 is returned.
        /// </summary>
        public int GetNumberOfMocks()
        {
            int counter = 0;
            while (counter < 30)
            {
                string mockName = GetInfo($"Mock#{counter}");
                if (string.IsNullOrEmpty(mockName))
                    return counter;
                else
                    counter++;
            }
            return 0;
        }

        public string GetMockName(int number)
        {
            return GetInfo($"Mock#{number}");
        }
        public string GetMockStatus(int number)
        {
            return GetInfo($"Status#{number}");
        }
        public MockStatusModel[] GetMockStatuses()
        {
            List<MockStatusModel> list = new List<MockStatusModel>();
            // The mock count is recomputed on every iteration, rescanning the text each time.
            for (int i = 0; i < GetNumberOfMocks(); i++)
            {
                MockStatusModel mockStatus = new MockStatusModel()
                {
                    Name = GetMockName(i),
                    Index = i,
                    Status = GetMockStatus(i),
                };
                list.Add(mockStatus);
            }
            return list.ToArray();
        }

        public class MockStatusModel
        {
            public string Name { get; set; }
            public int Index { get; set; }
            public string Status { get; set; }
        }

        public bool IsActivated
        {
            get 
            {
                return !string.IsNullOrEmpty(ActiveModule);
            }
        }
        public override string ToString()
        {
            return string.Format("RemoteInfo: [ProcessId: '{0}', FileName: {1}]",ProcessId,FileName);
        }
    }
}
