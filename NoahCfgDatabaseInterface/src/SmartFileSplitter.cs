/*
 * Splits a file into 64 KB chunks held in memory and builds a Windows copy command that joins
 * files named after those chunks. SplitFile does the work: it reads the whole file into
 * _fileChunks and records the quoted part names in _Tempfilenames. GetFileChunk and
 * GetCollectCommand both call SplitFile first, so every call reads the file again. Files no larger
 * than one package are not split; _fileChunks stays null and GetFileChunk returns the whole file.
 * GetNumberOfFileChunks computes the same count without reading any data.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
namespace NoahCfgDatabaseInterface
{
    class SmartFileSplitter:IDisposable
    {
	// Fields
	private int _PackageSize =64; //In kb
	public List<byte[]> _fileChunks;
	private string _Tempfilenames;
	public int GetNumberOfFileChunks(string fileName)
	{					
		return CalculateSize(fileName);
	}
	/// <summary>
	/// chunkNo is zero-based. An index past the last chunk throws from the list indexer.
	/// </summary>
	public byte[] GetFileChunk(string fileName, int chunkNo)
	{
		try
		{
                        SplitFile(fileName);
                        if (_fileChunks == null)
                        {
                            return this.ReadAllFileAsByteArray(fileName);
                        }
                        return _fileChunks[chunkNo];
		}
		catch(Exception)
		{
			throw;
		}
	}
	private byte[] ReadAllFileAsByteArray(string fileName)
	{
		using (FileStream FS = new FileStream(fileName,FileMode.Open,FileAccess.Read))
		{
		Byte[] chunk = new Byte[FS.Length];
		FS.Read(chunk,0,(int)FS.Length);
                FS.Close();
		return chunk;
		}
	}
	public string GetCollectCommand(String fileName)
	{
		string strCmd = string.Empty;       
		SplitFile(fileName);
		string filePath = fileName.Substring(0,fileName.LastIndexOf(Path.DirectorySeparatorChar));
		string fileNameOnly = fileName.Substring(fileName.LastIndexOf(Path.DirectorySeparatorChar)+1);
		StringBuilder strBuild = new StringBuilder();
		strBuild.Append("Copy /b ");
		// Example output: Copy /b "a.bin.0"+"a.bin.1" "a.bin", which joins the parts in binary
		// mode into a file with the original name.
		strBuild.Append(_Tempfilenames + " \""  + fileNameOnly + "\"");		
		strCmd = strBuild.ToString();
		return strCmd;
	}
	/// <summary>
	/// Example: 150000 bytes with 65536-byte packages gives two full packages and 18928 bytes left
	/// over. That makes three chunks, and the last one is 18928 bytes long.
	/// </summary>
	public void SplitFile(String fileName)
	{
		try
		{
			_fileChunks = null;
			_Tempfilenames = null;
			using (FileStream FS = new FileStream(fileName,FileMode.Open,FileAccess.Read))
			{
			int pkgSize = _PackageSize*1024;
		        if(pkgSize >= FS.Length) {FS.Close();return;}
			// A length above int.MaxValue makes int.Parse throw an OverflowException, which the
			// general catch handles.
			int nPackages = int.Parse(FS.Length.ToString())/pkgSize;
			int restData =int.Parse(FS.Length.ToString())%pkgSize;
			if(restData>0) {nPackages++;}
			byte[] data = null;
			string dir;
			string fName = fileName.Substring(fileName.LastIndexOf(Path.DirectorySeparatorChar)+1);
			dir = fileName.Substring(0,fileName.LastIndexOf(Path.DirectorySeparatorChar));
			_fileChunks = new List<byte[]>(nPackages);
			for(int i=0;i<nPackages;i++)
			{
				if((restData>0) && (i==(nPackages-1)))
				{
					data = new byte[restData];
					FS.Read(data,0,restData);
				}
				else
				{
					data = new byte[pkgSize];
					FS.Read(data,0,pkgSize);
				}
                                _fileChunks.Add(data);
				// For a.bin this builds "a.bin.0"+"a.bin.1"+"a.bin.2", the source list for copy
				// /b.
				_Tempfilenames += (i > 0 ? "+" : "") + "\"" + fName + "." + i + "\"";
			}
			FS.Close();
			}
		}
                catch (System.IO.FileNotFoundException)
                {
                    throw;
                }
		catch(Exception)
		{
			// Other failures leave no partial chunk list behind. A missing file is rethrown
			// untouched by the catch above.
			_fileChunks = null;
			throw;
		}
	
	}
	
	/// <summary>
	/// Returns 0 for a file that fits in one package, and -1 for any error, including a missing
	/// file.
	/// </summary>
	private int CalculateSize(string fileName)
	{
		try
		{
			FileStream FS = new FileStream(fileName,FileMode.Open,FileAccess.Read);
			int pkgSize = _PackageSize*1024;
			if(pkgSize >= FS.Length) {FS.Close();return 0;}
			int nPackages = int.Parse(FS.Length.ToString())/pkgSize;
			int restData =int.Parse(FS.Length.ToString())%pkgSize;
			if(restData>0) {nPackages++;}
			FS.Close();
			return nPackages;
		}
                catch (System.IO.FileNotFoundException)
                {
                    return -1;
                }
                catch(Exception)
		{
			return -1;
		}
	}
        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}
