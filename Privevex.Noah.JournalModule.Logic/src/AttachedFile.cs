/*
 * Holds one journal attachment's name and bytes, filled either by reading an existing disk file or
 * from an Action's description, public data and private data. Both constructors set the shared
 * fileName and data fields, which SaveAs and Launch later use. SaveAs writes the bytes to a chosen
 * path. Launch copies them into a new subfolder beside the executing assembly and starts that file
 * as a process. Each public method logs any exception as fatal and rethrows it.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using Privevex.Noah.Modules;

using Privevex.Noah.JournalModule.Logic.Properties;

namespace Privevex.Noah.JournalModule.Logic {
	/// <summary>
	/// 첨부파일 클래스
	/// </summary>
	public class AttachedFile {
		#region Fields

		/// <summary>
		/// 원본 파일 경로
		/// </summary>
		private string fileName;

		/// <summary>
		/// 파일 바이트 데이터
		/// </summary>
		private byte[] data;

		/// <summary>
		/// 첨부파일 구분
		/// </summary>
		private Privevex.Noah.Modules.Action fileAction;

		/// <summary>
		/// 첨부파일 Action 코드
		/// </summary>
		public static readonly short AttachedFileCode = 260;

		/// <summary>
		/// 첨부파일 포맷코드
		/// </summary>
		public static readonly short AttachedFileFormat = 100;

		/// <summary>
		/// 캐쉬 순서 아이디
		/// </summary>
		System.Guid id;

		#endregion

		#region Constructors

		/// <summary>
		/// 생성자
		/// </summary>
		/// <param name="fileName">파일명 또는 폴더명</param>
		public AttachedFile( string fileName ) {
			try {
				if(log4net.l.log.IsDebugEnabled)log4net.l.log.DebugFormat("{0}", MethodInfo.GetCurrentMethod().Name);
				// Only an existing file is accepted; otherwise the thrown exception is logged as
				// fatal below and rethrown, so no object with empty fields is returned.
				if(File.Exists(fileName)) {
					this.fileName = fileName;
					this.data = File.ReadAllBytes(fileName);
				}
				else {
					throw new Exception("there is no attach file");
				}
			}
			catch(Exception e) {
				log4net.l.log.Fatal(e);
				throw;
			}
			finally {
				if(log4net.l.log.IsDebugEnabled)log4net.l.log.DebugFormat("{0}", MethodInfo.GetCurrentMethod().Name);
			}
		}

		/// <summary>
		/// 첨부용 생성자
		/// </summary>
		/// <param name="action">Action 객체</param>
		public AttachedFile( Privevex.Noah.Modules.Action action ) {
			try {
				if(log4net.l.log.IsDebugEnabled)log4net.l.log.DebugFormat("{0}", MethodInfo.GetCurrentMethod().Name);
				//첨부파일명과 데이터 읽어들이기
				this.fileName = action.Description;
				this.data = action.GetPublicData();
				byte[] bArray = action.GetPrivateData();
				// new Guid(byte[]) needs exactly 16 bytes, so any other non-empty length throws
				// and is logged and rethrown; null or empty private data leaves ID as Guid.Empty.
				if(bArray != null && bArray.Length > 0) ID = new Guid(bArray);
				this.fileAction = action;
			}
			catch(Exception e) {
				log4net.l.log.Fatal(e);
				throw;
			}
			finally {
				if(log4net.l.log.IsDebugEnabled)log4net.l.log.DebugFormat("{0}", MethodInfo.GetCurrentMethod().Name);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// 파일명
		/// </summary>
		public string FileName {
			get {
				return this.fileName;
			}
		}

		/// <summary>
		/// 파일의 바이트 데이터
		/// </summary>
		public byte[] Data {
			get {
				return this.data;
			}
		}

		/// <summary>
		/// Action Code
		/// </summary>
		public Privevex.Noah.Modules.Action FileAction {
			get {
				return this.fileAction;
			}
			set {
				this.fileAction = value;
			}
		}

		/// <summary>
		/// 그리드에 파일명을 표시
		/// </summary>
		public string FileNameForList {
			get {
				// Strips the directory part for display, so a fileName of C:\docs\a.pdf shows as
				// a.pdf.
				return Path.GetFileName(this.fileName);
			}
		}

		/// <summary>
		/// 캐쉬 순서 아이디
		/// </summary>
		public Guid ID {
			get {
				return id;
			}
			set {
				id = value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// 다른 위치로 파일 저장
		/// </summary>
		/// <param name="filePath">파일 경로</param>
		public void SaveAs( string filePath ) {
			try {
				if(log4net.l.log.IsDebugEnabled)log4net.l.log.DebugFormat("{0}", MethodInfo.GetCurrentMethod().Name);
				// The bytes are written as held, replacing any file already at filePath.
				File.WriteAllBytes(filePath, this.data);
			}
			catch(Exception e) {
				log4net.l.log.Fatal(e);
				throw;
			}
			finally {
				if(log4net.l.log.IsDebugEnabled)log4net.l.log.DebugFormat("{0}", MethodInfo.GetCurrentMethod().Name);
			}
		}

		/// <summary>
		/// 저널에 사용자가 첨부한 파일을 해당 파일의 프로그램으로 바로 보여준다.
		/// </summary>
		public void Launch() {
			try {
				if(log4net.l.log.IsDebugEnabled)log4net.l.log.DebugFormat("{0}", MethodInfo.GetCurrentMethod().Name);
				string location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				Guid newGuid = Guid.NewGuid();
				location = Path.Combine(location, "AttachedTempDir");
				// Clearing old folders is best effort: a missing AttachedTempDir or a locked file
				// is only logged as an error, and the launch still goes ahead.
				try {
					DirectoryInfo directory = new DirectoryInfo(location);

					//이전에 만든 임시 폴더는 모두 지운다.
					foreach(DirectoryInfo sub in directory.GetDirectories()) {
						foreach(FileInfo arr in sub.GetFiles()) {
							// Copies are marked read-only when launched, so the attributes must be
							// reset to Normal before the recursive Delete can remove them.
							arr.Attributes = FileAttributes.Normal;
						}
						sub.Delete(true);
					}
				}
				catch(Exception e) {
					log4net.l.log.Error(MethodInfo.GetCurrentMethod().Name + e);
				}

				// A fresh Guid subfolder per launch lets two attachments with the same name be
				// open at once, for example AttachedTempDir\{guid}\a.pdf.
				location = location + @"\" + newGuid;

				if(!Directory.Exists(location)) {
					Directory.CreateDirectory(location);
				}

				string filePath = location + @"\" + Path.GetFileName(this.fileName);
				// A missing byte array is written as an empty file, so the launch still has a file
				// to open.
				if(this.data == null) this.data = new byte[0];
				File.WriteAllBytes(filePath, this.data);
				// Read-only stops changes from being saved into a temporary copy that the next
				// launch deletes.
				File.SetAttributes(filePath, FileAttributes.ReadOnly);

				Process exe = new Process();
				exe.StartInfo.WorkingDirectory = location;
				// Only the bare file name is given, and it resolves against the WorkingDirectory
				// set above.
				exe.StartInfo.FileName = Path.GetFileName(this.fileName);
				exe.StartInfo.CreateNoWindow = false;
				exe.EnableRaisingEvents = true;

				// EnableRaisingEvents must be true for Exited to fire, and this handler then
				// disposes the Process when the opened program closes.
				exe.Exited += delegate(object e, EventArgs arg) {
					exe.Dispose();
				};
				try {
					// When Start returns false because no new process was started, the Exited
					// handler never runs, so the Process is disposed here.
					if(!exe.Start()) exe.Dispose();
				}
				catch(Exception e) {
					exe.Dispose();
					// The start failure is rethrown with a message formatted from a journal
					// resource, then logged as fatal and rethrown by the outer catch.
					throw new Exception(String.Format(getJournalResources.GetResourceByName("LB_00_CANNOT_SHOW_FILE"),e));
				}
			}
			catch(Exception e) {
				log4net.l.log.Fatal(e);
				throw;
			}
			finally {
				if(log4net.l.log.IsDebugEnabled)log4net.l.log.DebugFormat("{0}", MethodInfo.GetCurrentMethod().Name);
			}
		}

		#endregion
	}
}
