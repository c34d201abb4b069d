/*
 * Prepares a per-user working copy of the firmware archives shipped beside the executable and
 * keeps an XML table that maps firmware checksums to firmware folder names. The constructor
 * empties TempDir, writes an empty chksumTbl.xml and copies the .zhm archives into it.
 * UnZipAllZhmFiles extracts each archive into a folder named after it, and buildCheckSumTable,
 * called directly or through bwCheckingChkSum, adds an entry for each new folder's single .hex
 * file. IsChkSumExists and GetVersionByXml answer lookups by checksum. Every method reloads the
 * table from disk instead of sharing it in memory, so the file is the only shared state.
 */
using BootLoaderEtherCAT.Resources;
using Ionic.Zip;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Xceed.Wpf.Toolkit;
using System.ComponentModel;
using System.Globalization;
using System.Diagnostics;
using System.Windows;

namespace BootLoaderEtherCAT.UploadBootFile {
	public class UploadBF : BackgroundWorker {
		/// <summary>
		/// Separate worker whose DoWork runs buildCheckSumTable off the calling thread;
		/// cancellation is enabled on it in the constructor.
		/// </summary>
		public BackgroundWorker bwCheckingChkSum = new BackgroundWorker();
		string timeCheckValrolorTempDir = string.Empty;
		string timeCopyZhmFilesToTempDir = string.Empty;
		string timeUnZipAllZhmFiles = string.Empty;
		string timeChkSum = string.Empty;

		/// <summary>
		/// Folder of the running executable plus "\Version\"; the source of the .zhm archives.
		/// </summary>
		string AppPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\Version\\";
		/// <summary>
		/// Working folder under the user-level TEMP variable; it holds the copied archives, their
		/// extracted folders and chksumTbl.xml.
		/// </summary>
		string TempDir = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "\\Dx2020\\BootLoaderEtherCAT\\Version\\";
		string ErrorMsg = string.Empty;

		public UploadBF() {
			bwCheckingChkSum.WorkerSupportsCancellation = true;
			bwCheckingChkSum.DoWork += new DoWorkEventHandler(bwCheckingChkSum_DoWork);

			// Must run before the copy, because the copy checks TempDir for existing archives and
			// writes into it.
			CheckValrolorTempDir();

			CopyZhmFilesToTempDir();
		}
		void bwCheckingChkSum_DoWork(object sender, DoWorkEventArgs e) {
			// Carico tabella chk sum
			buildCheckSumTable();
		}
		/// <summary>
		/// Calcola il valore di checksum contenuto nel file passato
		/// </summary>
		/// <param name="fileName">Nome del file su cui calcolare la checksum</param>
		/// <returns>Valore di checksum</returns>
		private ushort calcChecksum(string fileName) {
			// Sums the data bytes of an Intel HEX file and returns their two's complement; any
			// malformed record throws out to the caller.
			ushort retValue = 0;

			string hexData = File.ReadAllText(fileName);
			// Lines are split on '\n' only, so a trailing '\r' stays on each record; it is never
			// read because only the fixed offsets below are used.
			string[] records = hexData.Split(new Char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

			foreach (string rec in records) {
				// Record layout is ':' LL AAAA TT data CC, so characters 1-2 give the data byte
				// count and 7-8 the record type; for ":02000000ABCD.." the count is 2 and the type
				// 00.
				ushort RecDimByte = ushort.Parse(rec.Substring(1, 2), NumberStyles.HexNumber);
				ushort RecCode = ushort.Parse(rec.Substring(7, 2), NumberStyles.HexNumber);
				byte[] RecByteHexValue;
				// Only data records (type 00) count; address, end-of-file and other record types
				// are ignored.
				if (RecCode == 0) {
					// dati da sottoporre a checksum
					RecByteHexValue = HexStringToByteArray(rec.Substring(9, RecDimByte * 2));

					// ...Calcolo checksum...
					foreach (byte value in RecByteHexValue) {
						// The ushort sum wraps modulo 65536.
						retValue += value;
					}
				}
			}

			// complemento a 2
			retValue = (ushort)~retValue;
			// Example: data bytes 0x01 and 0x02 sum to 3, ~3 is 0xFFFC, plus one gives 0xFFFD
			// (65533); a sum of 0 gives 0xFFFF + 1, which wraps to 0.
			retValue++;

			// restituzione risultato
			return retValue;
		}

		/// <summary>
		/// Adds a CheckSum entry (ChkSumValue, Fw) for each firmware folder whose name is not yet
		/// in the table. Any exception, such as a missing table or a malformed hex record, ends the
		/// whole run silently, with earlier entries already saved.
		/// </summary>
		public void buildCheckSumTable() {
			try{
				string xmlFile = TempDir + "chksumTbl.xml";
				XmlDocument xml = new XmlDocument();
				xml.Load(xmlFile);

				XmlNodeList chkSumNodes;
				// Entries are read once here; the name checks below compare against this list.
				chkSumNodes = xml.SelectNodes("//CheckSumTable/CheckSum");
			

				// Folders are those UnZipAllZhmFiles creates, named after each archive; a folder
				// is used only if it holds exactly one .hex file.
				foreach (string BootFolder in Directory.GetDirectories(TempDir, "dm2020*")) {
					string[] FwFiles = Directory.GetFiles(BootFolder, "*.hex");
					bool check = false;

					// Controllo check sum
					if (FwFiles.Count() == 1) {
						foreach (XmlNode val in chkSumNodes) {
							// Case-sensitive match of the table's Fw attribute against the
							// folder's own name, not its full path.
							if (string.Compare(val.Attributes["Fw"].Value, new DirectoryInfo(BootFolder).Name) == 0) {
								check = true;
								break;
							}
						}
						// For this prefix only, a hex file whose full path contains "psu" gets no
						// entry.
						if (!check && !FwFiles[0].Contains("psu")) {

							ushort chksum = calcChecksum(FwFiles[0]);


							XmlElement child = xml.CreateElement("CheckSum");
							XmlAttribute value = xml.CreateAttribute("ChkSumValue");
							// Stored as decimal text, for example "65533"; the lookups compare it
							// as text.
							value.Value = Convert.ToString(chksum);

							XmlAttribute version = xml.CreateAttribute("Fw");
							version.Value = new DirectoryInfo(BootFolder).Name;

							child.Attributes.Append(value);
							child.Attributes.Append(version);
							xml.SelectSingleNode("//CheckSumTable").AppendChild(child);
							// Saving after each addition keeps the entries written so far if a
							// later folder throws.
							xml.Save(xmlFile);
						}
					}
				}

				// Same steps for the next folder prefix, without the "psu" exclusion.
				foreach (string Folder in Directory.GetDirectories(TempDir, "dw2020*")) {
					string[] FwFiles = Directory.GetFiles(Folder, "*.hex");
					bool check = false;

					// Controllo check sum
					if (FwFiles.Count() == 1) {

						foreach (XmlNode val in chkSumNodes) {
							if (string.Compare(val.Attributes["Fw"].Value, new DirectoryInfo(Folder).Name) == 0) {
								check = true;
								break;
							}
						}
						if (!check) {

							ushort chksum = calcChecksum(FwFiles[0]);


							XmlElement child = xml.CreateElement("CheckSum");
							XmlAttribute value = xml.CreateAttribute("ChkSumValue");
							value.Value = Convert.ToString(chksum);

							XmlAttribute version = xml.CreateAttribute("Fw");
							version.Value = new DirectoryInfo(Folder).Name;

							child.Attributes.Append(value);
							child.Attributes.Append(version);
							xml.SelectSingleNode("//CheckSumTable").AppendChild(child);
							xml.Save(xmlFile);
						}
					}
				}

				// Same steps for the "ds2020" folders.
				foreach (string Folder in Directory.GetDirectories(TempDir, "ds2020*")) {
					string[] FwFiles = Directory.GetFiles(Folder, "*.hex");
					bool check = false;

					// Controllo check sum
					if (FwFiles.Count() == 1) {

						foreach (XmlNode val in chkSumNodes) {
							if (string.Compare(val.Attributes["Fw"].Value, new DirectoryInfo(Folder).Name) == 0) {
								check = true;
								break;
							}
						}
						if (!check) {

							ushort chksum = calcChecksum(FwFiles[0]);


							XmlElement child = xml.CreateElement("CheckSum");
							XmlAttribute value = xml.CreateAttribute("ChkSumValue");
							value.Value = Convert.ToString(chksum);

							XmlAttribute version = xml.CreateAttribute("Fw");
							version.Value = new DirectoryInfo(Folder).Name;

							child.Attributes.Append(value);
							child.Attributes.Append(version);
							xml.SelectSingleNode("//CheckSumTable").AppendChild(child);
							xml.Save(xmlFile);
						}
					}
				}


				// Same steps for the "dr2020" folders.
				foreach (string Folder in Directory.GetDirectories(TempDir, "dr2020*")) {
					string[] FwFiles = Directory.GetFiles(Folder, "*.hex");
					bool check = false;

					// Controllo check sum
					if (FwFiles.Count() == 1) {

						foreach (XmlNode val in chkSumNodes) {
							if (string.Compare(val.Attributes["Fw"].Value, new DirectoryInfo(Folder).Name) == 0) {
								check = true;
								break;
							}
						}
						if (!check) {

							ushort chksum = calcChecksum(FwFiles[0]);


							XmlElement child = xml.CreateElement("CheckSum");
							XmlAttribute value = xml.CreateAttribute("ChkSumValue");
							value.Value = Convert.ToString(chksum);

							XmlAttribute version = xml.CreateAttribute("Fw");
							version.Value = new DirectoryInfo(Folder).Name;

							child.Attributes.Append(value);
							child.Attributes.Append(version);
							xml.SelectSingleNode("//CheckSumTable").AppendChild(child);
							xml.Save(xmlFile);
						}
					}
				}

				// Same steps for the "di2020" folders.
				foreach (string Folder in Directory.GetDirectories(TempDir, "di2020*")) {
					string[] FwFiles = Directory.GetFiles(Folder, "*.hex");
					bool check = false;

					// Controllo check sum
					if (FwFiles.Count() == 1) {

						foreach (XmlNode val in chkSumNodes) {
							if (string.Compare(val.Attributes["Fw"].Value, new DirectoryInfo(Folder).Name) == 0) {
								check = true;
								break;

							}
						}
						if (!check) {

							ushort chksum = calcChecksum(FwFiles[0]);


							XmlElement child = xml.CreateElement("CheckSum");
							XmlAttribute value = xml.CreateAttribute("ChkSumValue");
							value.Value = Convert.ToString(chksum);

							XmlAttribute version = xml.CreateAttribute("Fw");
							version.Value = new DirectoryInfo(Folder).Name;

							child.Attributes.Append(value);
							child.Attributes.Append(version);
							xml.SelectSingleNode("//CheckSumTable").AppendChild(child);
							xml.Save(xmlFile);
						}
					}
				}


			}catch(Exception ex) { }
		}
		/// <summary>
		/// Returns true if the table holds an entry with this checksum; a missing or unreadable
		/// table gives false.
		/// </summary>
		private bool IsChkSumExists(uint ChkSum)
		{
			bool valid = false;

			try
			{
				string xmlFile = TempDir + "chksumTbl.xml";
				XmlDocument xml = new XmlDocument();
				xml.Load(xmlFile);
				XmlNodeList chkSumNodes;
				chkSumNodes = xml.SelectNodes("//CheckSumTable/CheckSum");
				foreach (XmlNode val in chkSumNodes)
				{
					// Compared as decimal text, so a value above 65535, which a ushort checksum
					// can never be, never matches.
					if (string.Compare(val.Attributes["ChkSumValue"].Value, Convert.ToString(ChkSum)) == 0)
					{
						valid = true;
						break;
					}
				}
			}catch(Exception ex) { }

			return valid;
		}
		/// <summary>
		/// Returns the Fw folder name of the first entry with this checksum, or the localized
		/// unknown-version text when none matches or the table can't be read.
		/// </summary>
		private string GetVersionByXml(uint ChkSum) {
			string ret = UIStrings.DlgUnknownVersion;

			try {
				string xmlFile = TempDir + "chksumTbl.xml";
				XmlDocument xml = new XmlDocument();
				xml.Load(xmlFile);
				XmlNodeList chkSumNodes;
				chkSumNodes = xml.SelectNodes("//CheckSumTable/CheckSum");
				foreach (XmlNode val in chkSumNodes) {
					if (string.Compare(val.Attributes["ChkSumValue"].Value, Convert.ToString(ChkSum)) == 0) {
						ret = val.Attributes["Fw"].Value;
						break;
					}
				}
			} catch (Exception ex) { }

			return ret;
		}
		/// <summary>
		/// Creates the Dx2020\BootLoaderEtherCAT tree under the user TEMP folder if it is missing
		/// and always starts Version empty.
		/// </summary>
		void CheckValrolorTempDir() {
			if (!Directory.Exists(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "\\Dx2020\\")) {
				Directory.CreateDirectory(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "\\Dx2020\\");
			}

			if (!Directory.Exists(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "\\Dx2020\\BootLoaderEtherCAT\\")) {
				Directory.CreateDirectory(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "\\Dx2020\\BootLoaderEtherCAT\\");
			}
			if (!Directory.Exists(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "\\Dx2020\\BootLoaderEtherCAT\\Version\\")) {
				Directory.CreateDirectory(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "\\Dx2020\\BootLoaderEtherCAT\\Version\\");
			} else {
				// Deleting recursively drops the archives, extracted folders and table left by an
				// earlier run.
				Directory.Delete(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "\\Dx2020\\BootLoaderEtherCAT\\Version\\", true);
				Directory.CreateDirectory(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "\\Dx2020\\BootLoaderEtherCAT\\Version\\");
			}

			// Version was just recreated, so this is always true and a fresh table holding only
			// the CheckSumTable root is written.
			if (!File.Exists(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "\\Dx2020\\BootLoaderEtherCAT\\Version\\" + "chksumTbl.xml")) {
				XmlDocument doc = new XmlDocument();
				XmlNode declaration = doc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
				doc.AppendChild(declaration);

				XmlElement root = doc.CreateElement("CheckSumTable");
				doc.AppendChild(root);

				doc.Save(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "\\Dx2020\\BootLoaderEtherCAT\\Version\\" + "chksumTbl.xml");
			}
		}
		/// <summary>
		/// Copies each "*ecat.zhm" and "*gen*.zhm" archive from AppPath into TempDir unless an
		/// archive of the same base name is already there.
		/// </summary>
		void CopyZhmFilesToTempDir() {
			try {
				string temp;
				foreach (string f1 in Directory.GetFiles(AppPath, "*ecat.zhm")) {
					bool check = false;
					temp = string.Empty;
					string[] FileFolder;
					string s2 = string.Empty;
					FileFolder = f1.Split(new Char[] { '\\' });
					// Base name is the last path segment minus its last four characters:
					// "x_ecat.zhm" becomes "x_ecat".
					s2 = FileFolder[FileFolder.Count() - 1].Substring(0, FileFolder[FileFolder.Count() - 1].Length - 4);
					// TempDir was emptied by the constructor, so this finds only archives copied
					// earlier in this call; a name that matches both patterns is copied once.
					foreach (string f2 in Directory.GetFiles(TempDir, "*.zhm")) {
						string[] FileFolder1 = f2.Split(new Char[] { '\\' });
						if (string.Compare(FileFolder1[FileFolder1.Count() - 1].Substring(0, FileFolder1[FileFolder1.Count() - 1].Length - 4), s2) == 0) {
							check = true;
							break;
						}
					}

					if (!check) {
						File.Copy(AppPath + s2 + ".zhm", TempDir + s2 + ".zhm");
					}
				}

				foreach (string f1 in Directory.GetFiles(AppPath, "*gen*.zhm")) {
					bool check = false;
					temp = string.Empty;
					string[] FileFolder;
					string s2 = string.Empty;
					FileFolder = f1.Split(new Char[] { '\\' });
					s2 = FileFolder[FileFolder.Count() - 1].Substring(0, FileFolder[FileFolder.Count() - 1].Length - 4);
					foreach (string f2 in Directory.GetFiles(TempDir, "*.zhm")) {
						string[] FileFolder1 = f2.Split(new Char[] { '\\' });
						if (string.Compare(FileFolder1[FileFolder1.Count() - 1].Substring(0, FileFolder1[FileFolder1.Count() - 1].Length - 4), s2) == 0) {
							check = true;
							break;
						}
					}

					if (!check) {
						File.Copy(AppPath + s2 + ".zhm", TempDir + s2 + ".zhm");
					}
				}
			} catch (Exception ex) {
				// The first failure shows its message over the main window and skips every
				// remaining archive.
				Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, ex.Message, "Errore", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
		/// <summary>
		/// Extracts each .zhm archive in TempDir into a folder named after it, overwriting existing
		/// files: "x_ecat.zhm" goes to TempDir\x_ecat\.
		/// </summary>
		void UnZipAllZhmFiles() {
			ZipFile zipfile;
			string[] ArrayPath;
			string DirName = string.Empty;
			try {
				foreach (string f in Directory.GetFiles(TempDir, "*.zhm")) {
					zipfile = ZipFile.Read(f);
					try {
						ArrayPath = f.Split(new Char[] { '\\' });
						DirName = ArrayPath[ArrayPath.Count() - 1].Substring(0, ArrayPath[ArrayPath.Count() - 1].Length - 4);
						zipfile.ExtractAll(TempDir + DirName + "\\", ExtractExistingFileAction.OverwriteSilently);
					} finally {
						// The archive is disposed even when extraction throws; the outer catch
						// then stops the loop.
						zipfile.Dispose();
					}
				}
			} catch (Exception ex) {
				// Unlike the copy step, this message box is shown without an owner window.
				Xceed.Wpf.Toolkit.MessageBox.Show(ex.Message, "Errore", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
		/// <summary>
		/// Turns pairs of hex digits into bytes after removing spaces, line breaks, tabs and the
		/// 0x02 and 0x03 control characters: "0A FF" gives {0x0A, 0xFF}.
		/// </summary>
		byte[] HexStringToByteArray(string s) {
			s = s.Replace(" ", "");
			s = s.Replace("\n", "");
			s = s.Replace("\t", "");
			s = s.Replace("\r", "");
			s = s.Replace("\x02", "");
			s = s.Replace("\x03", "");
			// An odd digit count makes the last two-character Substring throw.
			byte[] buffer = new byte[s.Length / 2];
			for (int i = 0; i < s.Length; i += 2)
				buffer[i / 2] = (byte)Convert.ToByte(s.Substring(i, 2), 16);
			return buffer;
		}
		/// <summary>
		/// UTF-8 bytes of the string, with no byte order mark.
		/// </summary>
		byte[] StrToByteArray(string str) {
			UTF8Encoding encoding = new UTF8Encoding();
			return encoding.GetBytes(str);
		}
	}
}
