/*
 * Splits and edits a SpreadsheetML workbook held as text, using plain string search instead of an
 * XML parser. Parse finds each <Worksheet…</Worksheet> span and, inside it, each <Row…</Row> span,
 * and records them as Block offsets into the shared Content string. Worksheets are found by their
 * ss:Name. On the Localized Labels sheet the first row is kept as a header, while the other rows
 * are removed, split into new documents, or deleted. Row deletion first overwrites the chosen
 * spans with a marker of the same length, so every recorded offset stays valid, and then strips
 * the marker in one pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks
{
	public class LocalizedLabelsSplitter
	{
		private const string LOCALIZED_LABELS = "Localized Labels";
		private const string DISPLAYSTRINGS = "Display Strings";

		/// <summary>
		/// A span of the owning splitter's Content. Start is absolute in that Content even for
		/// rows, and Index is the span's position among its siblings.
		/// </summary>
		public class Block
		{
			public int Length { get; set; }
			/// <summary>
			/// Reads the owner's current Content, so after Fill this returns the overwritten text
			/// while Start and Length stay valid.
			/// </summary>
			public string Content { get { return Source.Content.Substring(Start, Length); } }
			public List<Block> Children { get; set; }
			public int Start { get; set; }
			public LocalizedLabelsSplitter Source { get; private set; }
			public int Index { get; private set; }
			public void Fill(char ch)
			{
				Source.Fill(ch, Start, Length);
			}
			public int End { get { return Start + Length; } }
			public Block(int start, int length, LocalizedLabelsSplitter source, int index)
			{
				Start = start;
				Length = length;
				Children = new List<Block>();
				Source = source;
				Index = index;
			}
		}

		public string Content { get; private set; }
		public List<Block> Blocks { get; private set; }

		public LocalizedLabelsSplitter(string content = null)
		{
			Blocks = new List<Block>();

			if (content != null){
				Parse(content);
			}
		}

		/// <summary>
		/// Collects each tag1…tag2 span in order and shifts its start by offset. The loop stops as
		/// soon as either tag is missing. For example, "&lt;Row&gt;a&lt;/Row&gt;" gives pos1 0 and
		/// pos2 6, so the block has length 6 + 6 = 12.
		/// </summary>
		private List<Block> DoParse(string content, string tag1, string tag2, int offset)
		{
			int pos = 0;
			var blocks = new List<Block>();
			while (pos > -1)
			{
				var pos1 = content.IndexOf(tag1, pos);
				var pos2 = pos1 < 0 ? -1 : content.IndexOf(tag2, pos1);
				// The next search for tag1 starts at the closing tag just found. A pos2 of -1 also
				// ends the loop.
				pos = pos2;

				if (pos1 >= 0 && pos2 > pos1){
					pos2 += tag2.Length;
					blocks.Add(new Block(pos1 + offset, pos2 - pos1, this, blocks.Count));
				}
			}
			return blocks;
		}

		/// <summary>
		/// Returns the first worksheet whose text contains ss:Name=" followed by name, or null if
		/// none matches. Because there is no closing quote, a sheet whose name only starts with
		/// name also matches.
		/// </summary>
		private Block GetByName(string name)
		{
			return Blocks.FirstOrDefault(x => x.Content.Contains(string.Format("ss:Name=\"{0}", name)));
		}

		/// <summary>
		/// Keeps the header row (child 0) and rows 1 through count, and cuts everything from row
		/// count+1 to the end of the last row. With a header plus 4 rows, Take(2) cuts from child
		/// 3's Start to child 4's End.
		/// </summary>
		public LocalizedLabelsSplitter Take(int count)
		{
			var content = Content;
			var block = GetByName(LOCALIZED_LABELS);

			if (count > 0 && count + 1 < block.Children.Count){
				var start = block.Children[count + 1].Start;
				var end = block.Children[block.Children.Count - 1].End;
				content = Content.Remove(start, end - start);
			}

			return new LocalizedLabelsSplitter(content);
		}
		private Block LocalizedLables { get { return GetByName(LOCALIZED_LABELS); } }

		/// <summary>
		/// Cuts rows 1 through count and keeps the header. With a header plus 4 rows, Skip(2) cuts
		/// from child 1's Start to child 3's Start. If count reaches past the last row, every row
		/// after the header is cut.
		/// </summary>
		public LocalizedLabelsSplitter Skip(int count)
		{
			var content = Content;
			var block = LocalizedLables;

			if (count > 0 && block.Children.Count > 1){
				var start = block.Children[1].Start;
				var end = count + 1 < block.Children.Count
					? block.Children[count + 1].Start
					: block.Children[block.Children.Count - 1].End;
				content = Content.Remove(start, end - start);
			}

			return new LocalizedLabelsSplitter(content);
		}

		/// <summary>
		/// Leaves only the header row of the Localized Labels sheet.
		/// </summary>
		public LocalizedLabelsSplitter ClearRows()
		{
			var content = Content;
			var block = LocalizedLables;

			if (block.Children.Count > 1){
				var start = block.Children[1].Start;
				var end = block.Children[block.Children.Count - 1].End;
				content = Content.Remove(start, end - start);
			}

			return new LocalizedLabelsSplitter(content);
		}

		/// <summary>
		/// Replaces len characters with ch and keeps the total length the same, so offsets in
		/// existing Blocks still point at the same spans.
		/// </summary>
		public void Fill(char ch, int start, int len)
		{
			var sb = new StringBuilder(this.Content.Length);
			sb.Append(Content.Substring(0, start));
			sb.Append(new string(ch, len));
			sb.Append(Content.Substring(start + len));
			this.Content = sb.ToString();
		}

		/// <summary>
		/// Replaces Content and rebuilds all Blocks, then returns this so calls can be chained.
		/// </summary>
		public LocalizedLabelsSplitter Parse(string content)
		{
			Content = content;

			this.Blocks = DoParse(Content,
				 "<Worksheet", "</Worksheet>", 0);


			foreach (var block in this.Blocks)
			{
				// Rows are searched within the worksheet's own text, so block.Start is added to
				// make their offsets absolute.
				block.Children = DoParse(block.Content,
					"<Row", "</Row>", block.Start);
			}
			return this;
		}

		/// <summary>
		/// Builds one document per chunk of up to count data rows. Each chunk is the header-only
		/// document with that chunk's rows inserted right after its header row.
		/// </summary>
		private static List<string> DoSplit(string source, int count)
		{
			var result = new List<string>();
			var splitter = new LocalizedLabelsSplitter(null);
			var content = source;
			// Parse returns the same instance, so sp1 is splitter itself. ClearRows then produces
			// a separate instance, sp0, and leaves splitter's Content unchanged.
			var sp1 = splitter.Parse(content);
			var sp0 = splitter.Parse(content).ClearRows();

			var b1 = sp1.LocalizedLables;
			var b0 = sp0.LocalizedLables;

			for (int offset = 1; offset < b1.Children.Count; )
			{
				var sp = b1.Children.Skip(offset).Take(count).ToList();
				var str1 = new StringBuilder();
				sp.ForEach(x => str1.Append(x.Content));
				// The end of the header row in the cleared document, where the chunk rows go.
				var eEx = b0.Children[b0.Children.Count - 1].End;
				var src = sp0.Content.Insert(eEx, str1.ToString());
				result.Add(src);

				// Advances by the number of rows actually taken, so the last chunk may be shorter
				// than count.
				offset += sp.Count;

			}

			return result;
		}

		public static List<LocalizedLabelsSplitter> Split(string source, int count)
		{
			var result = new List<LocalizedLabelsSplitter>();
			var list = DoSplit(source, count);
			list.ForEach(x => result.Add(new LocalizedLabelsSplitter(x)));
			return result;
		}

		/// <summary>
		/// Loads each chunk as an ExcelXmlFile and then checks the result. Chunk k must start with
		/// the same ObjectId as source label k * count, and the chunk label counts must add up to
		/// the source total.
		/// </summary>
		public static List<ExcelXmlFile> Split(ExcelXmlFile source, int count, Action<int> callBack = null)
		{
			var result = new List<ExcelXmlFile>();
			var copied = 0;
			var list = DoSplit(source.XmlDocument.OuterXml, count);
			list.ForEach(x =>
			{
				var file = new ExcelXmlFile();
				file.Load(x);
				result.Add(file);
				copied += file.LocalizedLabels.Labels.Count;
				// The divisor is the total plus 1, so an empty source never divides by zero. For
				// example, 50 of 99 labels copied gives 5000 / 100 = 50.
				if (callBack != null)
					callBack(copied * 100 / (source.LocalizedLabels.Labels.Count + 1));
			});

			int a1 = 0, a2 = 0;
			foreach (var item in result)
			{
				a1 += item.LocalizedLabels.Labels.Count;
				var r1 = source.LocalizedLabels.Labels[a2 * count];
				var r2 = item.LocalizedLabels.Labels[0];
				if (r1.ObjectId != r2.ObjectId)
				{
					throw new Exception(string.Format("Unexpected Split Failure"));
				}
				a2++;
			}
			if (a1 != source.LocalizedLabels.Labels.Count)
			{
				throw new Exception(string.Format("Unexpected Split Failure"));
			}
			return result;
		}

		/// <summary>
		/// Cuts chunk j with Skip(count * j).Take(count) on the full text each time. Chunks with no
		/// labels are dropped.
		/// </summary>
		public static List<ExcelXmlFile> Split_deprecated(ExcelXmlFile source, int count)
		{
			var result = new List<ExcelXmlFile>();

			var splitter = new LocalizedLabelsSplitter(null);
			var content = source.XmlDocument.OuterXml;
			var done = false;
			for (var j = 0; !done; j++)
			{
				var cur = splitter.Parse(content).Skip(count * j).Take(count);

				var file = new ExcelXmlFile();
				file.Load(cur.Content);
				if (file.LocalizedLabels.Labels.Count > 0)
				{
					var r1 = source.LocalizedLabels.Labels[count * j];
					var r2 = file.LocalizedLabels.Labels[0];
					if (r1.ObjectId != r2.ObjectId)
						throw new Exception("Unexpected Split Failure.");
                    result.Add(file);
				}
				// Stops at the first chunk holding fewer than count labels. With count 100 and 200
				// labels, the third chunk is empty, so it is not added and the loop ends.
				done = file.LocalizedLabels.Labels.Count < count;
			}
			int cnt = 0;
			foreach (var item in result)
			{
				var r1 = item;
				cnt += r1.LocalizedLabels.Labels.Count;
			}
			if (cnt != source.LocalizedLabels.Labels.Count)
			{
				throw new Exception("Unexpected Split Failure. Total count mismatch.");
			}

			return result;
		}
		/// <summary>
		/// Passes every Localized Labels row to observer, including the header row, and returns
		/// Content as changed by any Fill calls the observer makes.
		/// </summary>
		public static string ObserveLocalizedLabelRows(string source, Action<Block> observer)
		{
			var src = new LocalizedLabelsSplitter(source);
			src.Parse(source);
			var blocks = src.GetByName(LOCALIZED_LABELS);
			blocks.Children.ForEach(x =>{
				observer(x);
			});

			return src.Content;
		}
		/// <summary>
		/// Selected rows are overwritten with \x1 and then removed by Replace. Each Fill rebuilds
		/// the whole string, but it keeps the length, so later rows' offsets still hold.
		/// </summary>
		public static ExcelXmlFile DeleteLocalizedLabelRows(ExcelXmlFile source, Func<Block, bool> selector)
		{
			var content = ObserveLocalizedLabelRows(source.XmlDocument.OuterXml, b=>{
				if (selector(b)){
					b.Fill('\x1');
				}
			}).Replace("\x1", "");

			var dest = new ExcelXmlFile();
			dest.Load(content);
			return dest;
		}
		public static ExcelXmlFile DeleteLocalizedLabelRowsEx(ExcelXmlFile source, Func<Block, bool> selector)
		{
			var src = new LocalizedLabelsSplitter(source.XmlDocument.OuterXml);
			var blocks = src.GetByName(LOCALIZED_LABELS);

			// Copies the text to unmanaged UTF-16 memory so selected rows can be overwritten in
			// place instead of rebuilding the string for each row.
			var bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(src.Content);

			blocks.Children.ForEach(b =>{
				if (selector(b)){
					for (int i = 0; i < b.Length; i++){
						// Each UTF-16 character takes 2 bytes, so character index Start + i is at
						// byte offset (Start + i) * 2.
						System.Runtime.InteropServices.Marshal.WriteInt16(bstr + (b.Start + i) * 2, '\x1');
					}
				}
			});

			var cmp = System.Runtime.InteropServices.Marshal.PtrToStringBSTR(bstr);
			System.Runtime.InteropServices.Marshal.FreeBSTR(bstr);
			var content = cmp.Replace("\x1", "");

			var dest = new ExcelXmlFile();
			dest.Load(content);

			return dest;
		}
		/// <summary>
		/// Works like DeleteLocalizedLabelRowsEx, but on the Display Strings worksheet.
		/// </summary>
		public static ExcelXmlFile DeleteDisplayStringRows(ExcelXmlFile source, Func<Block, bool> selector)
		{
			var src = new LocalizedLabelsSplitter(source.XmlDocument.OuterXml);
			var blocks = src.GetByName(DISPLAYSTRINGS);

			var bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(src.Content);

			blocks.Children.ForEach(b =>{
				if (selector(b)){
					for (int i = 0; i < b.Length; i++){
						System.Runtime.InteropServices.Marshal.WriteInt16(bstr + (b.Start + i) * 2, '\x1');
					}
				}
			});

			var cmp = System.Runtime.InteropServices.Marshal.PtrToStringBSTR(bstr);
			System.Runtime.InteropServices.Marshal.FreeBSTR(bstr);
			var content = cmp.Replace("\x1", "");

			var dest = new ExcelXmlFile();
			dest.Load(content);

			return dest;
		}
		/// <summary>
		/// Overwrites selected rows with spaces instead of removing them, so the returned string
		/// keeps its original length and offsets.
		/// </summary>
		public static string DeleteLocalizedLabelRowsEx(string source, Func<Block, bool> selector)
		{
			var src = new LocalizedLabelsSplitter(source);
			var blocks = src.GetByName(LOCALIZED_LABELS);

			var bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(src.Content);

			blocks.Children.ForEach(b =>{
				if (selector(b)){
					for (int i = 0; i < b.Length; i++){
						System.Runtime.InteropServices.Marshal.WriteInt16(bstr + (b.Start + i) * 2, ' ');
					}
				}
			});

			var cmp = System.Runtime.InteropServices.Marshal.PtrToStringBSTR(bstr);
			System.Runtime.InteropServices.Marshal.FreeBSTR(bstr);

			return cmp;
		}
	}
	/// <summary>
	/// Holds a list of TranslationDictionaryRow items, which starts out empty.
	/// </summary>
	public class TranslationDictionaryEntry
	{
		public List<TranslationDictionaryRow> Items;
		public TranslationDictionaryEntry()
		{
			Items = new List<TranslationDictionaryRow>();
		}
	}
}
