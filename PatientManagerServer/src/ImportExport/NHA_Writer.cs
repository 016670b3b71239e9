/*
 * Lays out an export file as blobs through one writer: a root record at position 0 holding
 * PatientDirectoryOffset, UserOffset and MicsOffset, then a directory of per-client records, one
 * blob per exported patient and one blob of users. The constructor writes a placeholder root,
 * InitalizeNhaFile places the directory right after it, ExportPatient appends patient data and
 * returns its offset, WriteClientInfo rewrites the directory in place, ExportUsers records the
 * users offset, and NHA_Finalize rewrites the root with the offsets gathered.
 */
using System;
using Privevex.Noah.BusinessAPI;

namespace PatientManagerServer.ImportExport
{
	public class NHA_Writer:IDisposable
	{
		public RootSection rootsection;
		private BlobWriterBase writer;
		private Nha_exporter nhaexp;

		/// <summary>
		/// Offsets start at zero and are filled in as sections are written; the root is written now
		/// so that later data begins after it.
		/// </summary>
		public NHA_Writer(string filename, int countrycode, int languagecode, BusinessAPI _businessserver)
		{
			nhaexp = new Nha_exporter(_businessserver);
			nhaexp.CountryCode = countrycode;
			nhaexp.LanguageCode = languagecode;
			rootsection.PatientDirectoryOffset = 0;
			rootsection.UserOffset = 0;
			rootsection.MicsOffset = 0;
			writer = new BlobWriterBase(filename);
			WriteRootSection();
		}

		public void NHA_Finalize()
		{
			WriteRootSection();
			writer.Close();
			if (nhaexp != null)
			{
				nhaexp.Dispose();
				nhaexp = null;
			}
		}

		public void Dispose()
		{
			if (writer != null)
			{
				writer.Dispose();
				writer = null;
			}
			if (nhaexp != null)
			{
				nhaexp.Dispose();
				nhaexp = null;
			}
		}

		private void WriteRootSection()
		{
			// Seeks back to the start, so afterwards the position sits just past the root blob.
			writer.Position = 0;
			writer.WriteBlob(Nha_utils.RawSerialize(rootsection), 1, false);
		}

		public PatientSectionClientInfo[] InitalizeNhaFile(int clients)
		{
			WriteRootSection();
			rootsection.PatientDirectoryOffset = (int) writer.Position;

			PatientSectionClientInfo[] infos = new PatientSectionClientInfo[clients];
			for (int i = 0; i < clients; i++)
			{
				PatientSectionClientInfo item = new PatientSectionClientInfo();
				infos[i] = item;
			}
			WriteClientInfo(infos);
			return infos;
		}

		public long WriteClientInfo(PatientSectionClientInfo[] clientinfos)
		{
			using (System.IO.MemoryStream mem = new System.IO.MemoryStream())
			{
				foreach (PatientSectionClientInfo clientinfo in clientinfos)
				{
					byte[] bytes = Nha_utils.RawSerialize(clientinfo);
					mem.Write(bytes, 0, bytes.Length);
				}
				// Writes over the directory at the offset recorded by InitalizeNhaFile and returns
				// the position just past it, not the end of the file.
				writer.Position = rootsection.PatientDirectoryOffset;
				writer.WriteBlob(mem.ToArray(), 2, false);
				return writer.Position;
			}
		}

		public long ExportPatient(long patientid)
		{
			try
			{
				using (System.IO.MemoryStream clientstream = new System.IO.MemoryStream())
				{
					nhaexp.ExportPatient((int)patientid, clientstream);

					// Taken before the write so it points at the start of this patient's blob.
					long offset = writer.Position;
					writer.WriteBlob(clientstream.ToArray(), 5, true);
					return offset;
				}
			}
			catch (Exception e)
			{
                log4net.LogManager.GetLogger("NoahLogger").Error("Exportpatient:", e);
				throw;
			}
		}
	
		public long ExportUsers()
		{
			rootsection.UserOffset = (int) writer.Position;
			using (System.IO.MemoryStream mem = new System.IO.MemoryStream())
			{
				nhaexp.ExportUsedUsers(mem);
				long offset = writer.Position;
				writer.WriteBlob(mem.ToArray(), 3, false);
				return offset;
			}
		}
	}
}
