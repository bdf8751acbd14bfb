/*
 * Loads a set of named byte contents either from a zip archive or, when the file is not a zip with
 * entries, from every file in that file's folder, and writes them back out as a folder or as a new
 * zip. Open keeps the parsed ZipArchive in m_Archive and wraps each member in a TranslationEntry.
 * Zip-backed entries read their bytes lazily from that archive, so Dispose should not run before
 * their content is read. Entries can be added, removed and looked up by case-insensitive name.
 * Both save methods skip entries whose Name is empty, such as folder entries in a zip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Compression;
using System.IO;

namespace DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks
{
    public class TranslationZipFile
    {
        /// <summary>
        /// Working list shared by every method; each Open replaces it, so entries added before a
        /// later Open are dropped.
        /// </summary>
        List<TranslationEntry> m_entries = default(List<TranslationEntry>);


        /// <summary>
        /// A stream is used before a file name, and with neither (or a blank name) the list stays
        /// empty. The bool result is discarded, so failures only surface as exceptions from Open.
        /// </summary>
        public TranslationZipFile(string fileName = null, Stream stream= null) { 
            m_entries = new List<TranslationEntry>();
            var Opened = stream != null ? Open(stream) : !string.IsNullOrWhiteSpace(fileName) ? Open(fileName) : false;
        }

        public bool Open(string fileName) {
            m_FileName = fileName;
            m_entries = new List<TranslationEntry>();
            // Checked before parsing so that a missing path throws instead of falling through to
            // the folder listing below.
            if (!File.Exists(fileName))
                throw new FileNotFoundException(fileName);

             // A null result means the file is not a readable zip or holds no entries; the file is
             // then treated as one member of a plain folder.
             m_Archive = TryGetZipArchive(fileName);
            if (m_Archive != null)
            {
                foreach (var e in m_Archive.Entries)
                {
                    m_entries.Add(new TranslationEntry(this, e, null));
                }
            }
            else {
                // Every file in the folder, the opened one included, becomes a disk-backed entry
                // read on first GetContent. Example: opening C:\p\a.xml in a folder holding a.xml
                // and b.xml yields two entries.
                foreach (var e in Directory.GetFiles(Path.GetDirectoryName(Path.GetFullPath(m_FileName))))
                {
                    m_entries.Add(new TranslationEntry(this, null, e));

                }
            }
            return true;
        }

        /// <summary>
        /// Unlike the file overload, a stream that is not a zip throws from the ZipArchive
        /// constructor rather than falling back, and an empty archive opens with no entries.
        /// </summary>
        public bool Open(Stream stream)
        {
            m_Archive = new ZipArchive(stream);
            m_entries = new List<TranslationEntry>();
            foreach (var e in m_Archive.Entries)
            {
                m_entries.Add(new TranslationEntry(this, e, null));
            }
            return true;
        }

        public List<TranslationEntry> Entries
        {
            get { return m_entries; }
        }

        /// <summary>
        /// Reads the whole file into a MemoryStream so the archive does not keep the file open; any
        /// parse failure, and a zip with zero entries, yield null.
        /// </summary>
        private static ZipArchive TryGetZipArchive(string fileName) {
            ZipArchive val = null;
            try
            {
                byte[] bytesBuffer = File.ReadAllBytes(fileName);
                MemoryStream stream = new MemoryStream(bytesBuffer);
                val = new ZipArchive(stream);
                val = val.Entries.Count > 0 ? val : null;
            }
            catch
            {
                val = null;
            }
            return val;
        }

        /// <summary>
        /// True only for an existing file that parses as a zip with at least one entry; the probe
        /// archive is disposed at once.
        /// </summary>
        internal static bool IsZip(string fileName)
        {
            var res = File.Exists(fileName);
            if (res)
            { 
                var zipFile= TryGetZipArchive(fileName);
                res = zipFile != null;
                zipFile?.Dispose();
            }
            return res;
        }

        /// <summary>
        /// Each named entry is written flat into the folder under its Name alone, so entries from
        /// different zip subfolders with the same Name land on one path and the later one in
        /// Entries wins.
        /// </summary>
        public bool SaveAsDirectory(string directoryName) {
            bool Res = false;
            try
            {
                if (!Directory.Exists(directoryName)) {
                    Directory.CreateDirectory(directoryName);
                }
                foreach (var item in this.Entries)
                {
                    if (string.IsNullOrEmpty(item.Name))
                        continue;
                    var Name = Path.Combine(directoryName, item.Name);
                    // GetContent(false) returns cached bytes, so content set through SetContent or
                    // AddFile is what gets written.
                    File.WriteAllBytes(Path.Combine(directoryName, item.Name), item.GetContent(false));
                }
                Res = Directory.Exists(directoryName);
            }
            catch (Exception)
            {
                throw;
            }
            return Res;
        }

        /// <summary>
        /// Builds a new zip at fileName from the current entries, replacing any existing file; the
        /// result is re-checked with IsZip, so a zip with no named entries reports false.
        /// </summary>
        public bool SaveAs(string fileName)
        {
            bool Res = false;
            try
            {
                if (File.Exists(fileName))
                    File.Delete(fileName);
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // Entries are created at the archive root under their Name, flattening any
                    // folder structure of the source.
                    using (ZipArchive zipArchive = ZipFile.Open(fileName, ZipArchiveMode.Create))
                    {
                        foreach (var item in this.Entries)
                        {
                            if (string.IsNullOrEmpty(item.Name))
                                continue;
                            var Entry = zipArchive.CreateEntry(item.Name);

                            var Content = item.GetContent(false);
                            using (var entryStream = Entry.Open())
                            {
                                entryStream.Write(Content, 0, Content.Length);
                                entryStream.Close();
                            }

                        }
                    }
                }
                Res = IsZip(fileName);
            }
            catch (Exception)
            {
                throw;
            }
            return Res;
        }


        

        /// <summary>
        /// The entry is disk-style with Name taken as the file-name part of name; since content is
        /// already set, no file is read unless GetContent is called with refresh true.
        /// </summary>
        public TranslationEntry AddFile(string name, byte[] content, Encoding encoding=null) {
            TranslationEntry Res = new TranslationEntry(this, null, name, content,encoding);
            m_entries.Add(Res);
            return Res;
        }

        /// <summary>
        /// The string is encoded by SetContent with encoding, or UTF-8 when encoding is null.
        /// </summary>
        public TranslationEntry AddFile(string name, string content, Encoding encoding = null) {
            TranslationEntry Res = new TranslationEntry(this, null, name, null, encoding);
            Res.SetContent(content);
            m_entries.Add(Res);
            return Res;
        }

        public void Remove(TranslationEntry entry) {
            if (m_entries.Contains(entry))
                m_entries.Remove(entry);
        }


        /// <summary>
        /// Removes only the first case-insensitive match; further entries with the same name stay.
        /// </summary>
        public void Remove(string name)
        {
            if (GetByName(name) != null)
                Remove(GetByName(name));
        }
        public TranslationEntry GetByName(string name) {
            // Both sides are lowercased with the invariant culture; a null name matches nothing,
            // and the first match in list order is returned.
            return Entries.Where(x => name != null && x.Name != null && x.Name.ToLowerInvariant() == name.ToLowerInvariant()).FirstOrDefault();
        }


        private string m_FileName;
        private ZipArchive m_Archive;
        /// <summary>
        /// Zip-backed entries whose bytes were not yet read can no longer load them after this.
        /// </summary>
        public void Dispose() {
            if(m_Archive!=null)
                m_Archive.Dispose();
        }
        public List<TranslationZipFile.TranslationEntry> GetSaticFolderFiles()
        {
            // Keeps entries whose FullName starts with "_static" in any case and whose Name is
            // non-empty, which leaves out the folder entry itself. For disk entries FullName is
            // the full disk path, so they only match if that path starts with the prefix.
            return this.m_entries.Where((TranslationZipFile.TranslationEntry x) => x.FullName != null && !string.IsNullOrEmpty(x.Name) && x.FullName.ToLowerInvariant().StartsWith("_static")).ToList<TranslationZipFile.TranslationEntry>();
        }
        /// <summary>
        /// Returns null for a blank or missing path. Errors while opening give null unless Throw is
        /// true, in which case they are rethrown wrapped with the original as inner exception.
        /// </summary>
        public static TranslationZipFile TryOpen(string fileName, bool Throw = false) {
            TranslationZipFile res = null;
            try
            {
                res = !string.IsNullOrWhiteSpace(fileName) && File.Exists(fileName) ? new TranslationZipFile(fileName) : null;
            }
            catch (Exception ex)
            {
                if(Throw)
                    throw new Exception($"Invalid Archive,", ex);
            }
            return res;
        }

        /// <summary>
        /// Wraps either a zip entry or a disk path; IsZipEntry decides which source Name, FullName
        /// and GetContent use, and bytes are cached in m_Content after the first read.
        /// </summary>
        public class TranslationEntry
        {
            public Encoding FileEncoding { get; set; }
            private ZipArchiveEntry m_ZipEntry;
            private string m_FileName;
            private TranslationZipFile m_Parent;
            private byte[] m_Content;

            public TranslationEntry(TranslationZipFile parent, ZipArchiveEntry entry, string fileName, byte[] content=null, Encoding encoding=null) {
                m_ZipEntry = entry;
                m_FileName = fileName;
                m_Parent = parent;
                // UTF-8 is the default for GetContentString and SetContent.
                FileEncoding = encoding == null ? Encoding.UTF8 : encoding;
                m_Content = content;
            }
            public bool IsZipEntry {
                get {  return m_ZipEntry != null; }
            }
            public string Name {
                get {
                    return IsZipEntry? m_ZipEntry.Name : Path.GetFileName(m_FileName);
                }
            }

            public string FullName
            {
                get
                {
                    return IsZipEntry ? m_ZipEntry.FullName : m_FileName;
                }
            }
            public byte[] GetContent(bool refresh=false) {
                // Cached bytes are reused unless refresh is true; refreshing discards content set
                // through SetContent.
                if (m_Content == null || refresh) {
                        if (IsZipEntry)
                        {
                            using (var stream = m_ZipEntry.Open())
                            {
                                using (var memory = new MemoryStream()) {
                                    stream.CopyTo(memory);
                                    m_Content = memory.ToArray();
                                }
                            }
                        } else
                        {
                            m_Content= File.ReadAllBytes(m_FileName);

                            // For disk files a leading UTF-8 byte order mark is dropped: when the
                            // file is longer than three bytes and starts with the preamble's first
                            // two bytes, three bytes are skipped, e.g. EF BB BF 3C 61 becomes 3C
                            // 61.
                            byte[] Pre = Encoding.UTF8.GetPreamble();
                            if (m_Content.Length>3 &&  m_Content[0] == Pre[0] && m_Content[1] == Pre[1])
                            {
                                m_Content = m_Content.Skip(3).ToArray();
                            }
                        }
                }
                return m_Content;
            }

            public string GetContentString() {
                // Decodes with FileEncoding; zip entry bytes are not stripped of a byte order
                // mark, so one there appears as a leading U+FEFF character.
                var txt = FileEncoding.GetString(GetContent(false));
                return txt;
            }
        
            public void SetContent(string content) {
                // Replaces only the cached bytes; nothing reaches the zip or disk until SaveAs or
                // SaveAsDirectory.
                m_Content = FileEncoding.GetBytes(content);
            }

        }


    }
}
