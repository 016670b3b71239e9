/*
 * Maps an audiogram session blob onto a tree of objects and back. Each class has a default
 * constructor that fills every array slot with a fresh element, a BlobReader constructor that
 * consumes its fields from the stream in a set order, an EncodeData method that writes them in
 * that same order, and a Compare method that walks two instances slot by slot and feeds a shared
 * StringCollection. TAudioSession200 is the root of that tree and keeps any bytes left after its
 * known layout. ParseAudiogramActionData200 turns byte arrays into sessions, sessions into byte
 * arrays, and two blobs into a list of differences.
 */
using System;
using System.Collections.Specialized;
using NoahFrameworkUtility;


namespace Audiogram200
{
	/// <summary>
	/// TSpeechDLAudiogram --> DL speech audiogram
	/// </summary>
	public class TSpeechDLAudiogram 
	{
		/// <summary>
		/// Comes before the curve points in the stream, so it must also be read first; the reader
		/// constructor and EncodeData both keep that order.
		/// </summary>
		public TMeasCond MeasCond;
		/// <summary>
		/// The layout reserves exactly 24 points for this curve: both constructors create 24 and
		/// EncodeData writes indices 0 to 23, so a shorter array makes EncodeData throw
		/// IndexOutOfRangeException and elements past index 23 are never written.
		/// </summary>
		public TSpeechPoint[] Curve;
		
		/// <summary>
		/// Every slot gets an object so EncodeData and Compare can call into each element without
		/// null checks.
		/// </summary>
		public TSpeechDLAudiogram() 
		{
			MeasCond=new TMeasCond();
			Curve=new TSpeechPoint[24];
			for (int nIndex=0; nIndex<24; nIndex++) 
			{
				Curve[nIndex]=new TSpeechPoint();
			}
		}

		/// <summary>
		/// Reads MeasCond, then 24 points from the same reader one after another, so the points
		/// come out in stream order.
		/// </summary>
		public TSpeechDLAudiogram(NoahFrameworkUtility.BlobReader br) 
		{
			MeasCond=new TMeasCond(br);		
			Curve=new TSpeechPoint[24];
			for (int nIndex=0; nIndex<24; nIndex++) 
			{
				Curve[nIndex]=new TSpeechPoint(br);
			}
		}

		public void EncodeData(NoahFrameworkUtility.BlobWriter bw) 
		{
			MeasCond.EncodeData(bw);
			for (int nIndex=0; nIndex<24; nIndex++) 
			{
				Curve[nIndex].EncodeData(bw);
			}
		}

		/// <summary>
		/// Pairs point n of this curve with point n of the other instance; the other curve needs at
		/// least as many points, otherwise indexing it throws.
		/// </summary>
		internal void Compare(TSpeechDLAudiogram tSpeechDLAudiogram, int i, ref StringCollection sc)
		{
			MeasCond.Compare(tSpeechDLAudiogram.MeasCond, "TSpeechDLAudiogram.TMeasCond", ref sc);
			int nIndex=0;
			foreach (TSpeechPoint tSpeechPoint in this.Curve)
			{
				// Builds a label such as "TSpeechDLAudiogram.Curve[3]" for the fourth point and
				// hands it with sc to that point's Compare.
				string s="TSpeechDLAudiogram.Curve["+nIndex+"]";
				tSpeechPoint.Compare(tSpeechDLAudiogram.Curve[nIndex], s, ref sc);
				nIndex ++;
			}
		}
	}

	/// <summary>
	/// TSpeechSRTAudiogram --> SRT speech audiogram
	/// </summary>
	public class TSpeechSRTAudiogram
	{
		public TMeasCond MeasCond;
		/// <summary>
		/// Same 24-point layout as the DL curve; the counts in both constructors and in EncodeData
		/// must agree.
		/// </summary>
		public TSpeechPoint[] Curve;
		
		public TSpeechSRTAudiogram() 
		{
			MeasCond=new TMeasCond();
			Curve=new TSpeechPoint[24];
			for (int nIndex=0; nIndex<24; nIndex++) 
			{
				Curve[nIndex]=new TSpeechPoint();
			}
		}

		public TSpeechSRTAudiogram(NoahFrameworkUtility.BlobReader br) 
		{
			MeasCond=new TMeasCond(br);		
			Curve=new TSpeechPoint[24];
			for (int nIndex=0; nIndex<24; nIndex++) 
			{
				Curve[nIndex]=new TSpeechPoint(br);
			}
		}

		public void EncodeData(NoahFrameworkUtility.BlobWriter bw) 
		{
			MeasCond.EncodeData(bw);
			for (int nIndex=0; nIndex<24; nIndex++) 
			{
				Curve[nIndex].EncodeData(bw);
			}
		}

		internal void Compare(TSpeechSRTAudiogram tSpeechSRTAudiogram, int i, ref StringCollection sc)
		{
			MeasCond.Compare(tSpeechSRTAudiogram.MeasCond, "TSpeechSRTAudiogram.TMeasCond", ref sc);
			int nIndex=0;
			foreach (TSpeechPoint tSpeechPoint in this.Curve)
			{
				string s="TSpeechSRTAudiogram.Curve["+nIndex+"]";
				tSpeechPoint.Compare(tSpeechSRTAudiogram.Curve[nIndex], s, ref sc);
				nIndex ++;
			}
		}
	}
	
	/// <summary>
	/// TSpeechMCLAudiogram --> MCL speech audiogram
	/// </summary>
	public class TSpeechMCLAudiogram 
	{
		public TMeasCond MeasCond;
		public TSpeechPoint[] Curve;
		
		public TSpeechMCLAudiogram() 
		{
			MeasCond=new TMeasCond();
			// This curve holds a single point, so each loop runs once; changing the length here
			// would change the blob size.
			Curve=new TSpeechPoint[1];
			for (int nIndex=0; nIndex<1; nIndex++) 
			{
				Curve[nIndex]=new TSpeechPoint();
			}
		}

		public TSpeechMCLAudiogram(NoahFrameworkUtility.BlobReader br) 
		{
			MeasCond=new TMeasCond(br);		
			Curve=new TSpeechPoint[1];
			for (int nIndex=0; nIndex<1; nIndex++) 
			{
				Curve[nIndex]=new TSpeechPoint(br);
			}
		}

		public void EncodeData(NoahFrameworkUtility.BlobWriter bw) 
		{
			MeasCond.EncodeData(bw);
			for (int nIndex=0; nIndex<1; nIndex++) 
			{
				Curve[nIndex].EncodeData(bw);
			}
		}
		internal void Compare(TSpeechMCLAudiogram tSpeechMCLAudiogram, int i, ref StringCollection sc)
		{
			MeasCond.Compare(tSpeechMCLAudiogram.MeasCond, "TSpeechMCLAudiogram.TMeasCond", ref sc);
			int nIndex=0;
			foreach (TSpeechPoint tSpeechPoint in this.Curve)
			{
				string s="TSpeechMCLAudiogram.Curve["+nIndex+"]";
				tSpeechPoint.Compare(tSpeechMCLAudiogram.Curve[nIndex], s, ref sc);
				nIndex ++;
			}
		}
	}
	
	/// <summary>
	/// TSpeechUCLAudiogram --> UCL speech audiogram
	/// </summary>
	public class TSpeechUCLAudiogram
	{
		public TMeasCond MeasCond;
		public TSpeechPoint[] Curve;
		
		public TSpeechUCLAudiogram() 
		{
			MeasCond=new TMeasCond();
			// Like the MCL curve, this one holds a single point.
			Curve=new TSpeechPoint[1];
			for (int nIndex=0; nIndex<1; nIndex++) 
			{
				Curve[nIndex]=new TSpeechPoint();
			}
		}

		public TSpeechUCLAudiogram(NoahFrameworkUtility.BlobReader br) 
		{
			MeasCond=new TMeasCond(br);		
			Curve=new TSpeechPoint[1];
			for (int nIndex=0; nIndex<1; nIndex++) 
			{
				Curve[nIndex]=new TSpeechPoint(br);
			}
		}

		public void EncodeData(NoahFrameworkUtility.BlobWriter bw) 
		{
			MeasCond.EncodeData(bw);
			for (int nIndex=0; nIndex<1; nIndex++) 
			{
				Curve[nIndex].EncodeData(bw);
			}
		}

		internal void Compare(TSpeechUCLAudiogram tSpeechUCLAudiogram, int i, ref StringCollection sc)
		{
			MeasCond.Compare(tSpeechUCLAudiogram.MeasCond, "TSpeechUCLAudiogram.TMeasCond", ref sc);
			int nIndex=0;
			foreach (TSpeechPoint tSpeechPoint in this.Curve)
			{
				string s="TSpeechUCLAudiogram.Curve["+nIndex+"]";
				tSpeechPoint.Compare(tSpeechUCLAudiogram.Curve[nIndex], s, ref sc);
				nIndex ++;
			}
		}
	}


	

	/// <summary>
	/// TAudioSession200 --> audiogram session blob
	/// </summary>
	public class TAudioSession200 
	{
		/// <summary>
		/// Slot counts are fixed by the layout: 18 threshold, 6 MCL and 6 UCL tone audiograms, one
		/// ABLB and one Stenger, two each of DLI, DLF, SiSi and Decay, and 12 of each speech kind.
		/// Both constructors, EncodeData and Compare all repeat these numbers.
		/// </summary>
		public TToneTHRAudiogram[] ToneTHRAudiogram;
		public TToneMCLAudiogram[] ToneMCLAudiogram;
		public TToneUCLAudiogram[] ToneUCLAudiogram;
		public TABLBAudiogram[] ABLBAudiogram;
		public TStengerAudiogram[] StengerAudiogram;
		public TDLIAudiogram[] DLIAudiogram;
		public TDLFAudiogram[] DLFAudiogram;
		public TSiSiAudiogram[] SiSiAudiogram;
		public TDecayAudiogram[] DecayAudiogram;
		public TSpeechDLAudiogram[] SpeechDLAudiogram;
		public TSpeechSRTAudiogram[] SpeechSRTAudiogram;
		public TSpeechMCLAudiogram[] SpeechMCLAudiogram;
		public TSpeechUCLAudiogram[] SpeechUCLAudiogram;
		public TMeasurementNotes ToneNotes;
		public TMeasurementNotes SpeechNotes;
		public TToneAvgCalcValues ToneAvgCalcValues;
		/// <summary>
		/// Holds any bytes found after ToneAvgCalcValues so they survive a parse and re-encode
		/// unchanged; null means there were none.
		/// </summary>
		public byte[] extensiondata=null;

		/// <summary>
		/// Gives a session with every slot filled and no trailing bytes, ready to be encoded.
		/// </summary>
		public TAudioSession200() {
			ToneTHRAudiogram=new TToneTHRAudiogram[18];
			for (int nIndex=0; nIndex<18; nIndex++)
			{
				ToneTHRAudiogram[nIndex]=new TToneTHRAudiogram();
			}
			ToneMCLAudiogram=new TToneMCLAudiogram[6];
			for (int nIndex=0; nIndex<6; nIndex++)
			{
				ToneMCLAudiogram[nIndex]=new TToneMCLAudiogram();
			}
			ToneUCLAudiogram=new TToneUCLAudiogram[6];
			for (int nIndex=0; nIndex<6; nIndex++)
			{
				ToneUCLAudiogram[nIndex]=new TToneUCLAudiogram();
			}
			ABLBAudiogram=new TABLBAudiogram[1]; 
			ABLBAudiogram[0]=new TABLBAudiogram();
			StengerAudiogram=new TStengerAudiogram[1];
			StengerAudiogram[0]=new TStengerAudiogram();
			DLIAudiogram=new TDLIAudiogram[2];
			for (int nIndex=0; nIndex<2; nIndex++)
			{
				DLIAudiogram[nIndex]=new TDLIAudiogram();
			}
			DLFAudiogram=new TDLFAudiogram[2];
			for (int nIndex=0; nIndex<2; nIndex++)
			{
				DLFAudiogram[nIndex]=new TDLFAudiogram();
			}
			SiSiAudiogram=new TSiSiAudiogram[2];
			for (int nIndex=0; nIndex<2; nIndex++)
			{
				SiSiAudiogram[nIndex]=new TSiSiAudiogram();
			}
			DecayAudiogram=new TDecayAudiogram[2];
			for (int nIndex=0; nIndex<2; nIndex++)
			{
				DecayAudiogram[nIndex]=new TDecayAudiogram();
			}
			SpeechDLAudiogram=new TSpeechDLAudiogram[12];
			for (int nIndex=0; nIndex<(int)12; nIndex++)
			{
				SpeechDLAudiogram[nIndex]=new TSpeechDLAudiogram();
			}
			SpeechSRTAudiogram=new TSpeechSRTAudiogram[12];
			for (int nIndex=0; nIndex<(int)12; nIndex++)
			{
				SpeechSRTAudiogram[nIndex]=new TSpeechSRTAudiogram();
			}
			SpeechMCLAudiogram=new TSpeechMCLAudiogram[12];
			for (int nIndex=0; nIndex<(int)12; nIndex++)
			{
				SpeechMCLAudiogram[nIndex]=new TSpeechMCLAudiogram();
			}
			SpeechUCLAudiogram=new TSpeechUCLAudiogram[12];
			for (int nIndex=0; nIndex<(int)12; nIndex++)
			{
				SpeechUCLAudiogram[nIndex]=new TSpeechUCLAudiogram();
			}
			ToneNotes=new TMeasurementNotes();
			SpeechNotes=new TMeasurementNotes();
			ToneAvgCalcValues=new TToneAvgCalcValues();
			
			extensiondata=null;

		}

		/// <summary>
		/// Sections are consumed back to back from one reader, so moving a section here without the
		/// same move in EncodeData would make it take another section's bytes.
		/// </summary>
		public TAudioSession200(NoahFrameworkUtility.BlobReader br)
		{
			ToneTHRAudiogram=new TToneTHRAudiogram[18];
			for (int nIndex=0; nIndex<18; nIndex++)
			{
				ToneTHRAudiogram[nIndex]=new TToneTHRAudiogram(br);
			}
			ToneMCLAudiogram=new TToneMCLAudiogram[6];
			for (int nIndex=0; nIndex<6; nIndex++)
			{
				ToneMCLAudiogram[nIndex]=new TToneMCLAudiogram(br);
			}
			ToneUCLAudiogram=new TToneUCLAudiogram[6];
			for (int nIndex=0; nIndex<6; nIndex++)
			{
				ToneUCLAudiogram[nIndex]=new TToneUCLAudiogram(br);
			}
			ABLBAudiogram=new TABLBAudiogram[1]; 
			ABLBAudiogram[0]=new TABLBAudiogram(br);
			StengerAudiogram=new TStengerAudiogram[1];
			StengerAudiogram[0]=new TStengerAudiogram(br);
			DLIAudiogram=new TDLIAudiogram[2];
			for (int nIndex=0; nIndex<2; nIndex++)
			{
				DLIAudiogram[nIndex]=new TDLIAudiogram(br);
			}
			DLFAudiogram=new TDLFAudiogram[2];
			for (int nIndex=0; nIndex<2; nIndex++)
			{
				DLFAudiogram[nIndex]=new TDLFAudiogram(br);
			}
			SiSiAudiogram=new TSiSiAudiogram[2];
			for (int nIndex=0; nIndex<2; nIndex++)
			{
				SiSiAudiogram[nIndex]=new TSiSiAudiogram(br);
			}
			DecayAudiogram=new TDecayAudiogram[2];
			for (int nIndex=0; nIndex<2; nIndex++)
			{
				DecayAudiogram[nIndex]=new TDecayAudiogram(br);
			}
			SpeechDLAudiogram=new TSpeechDLAudiogram[12];
			for (int nIndex=0; nIndex<(int)12; nIndex++)
			{
				SpeechDLAudiogram[nIndex]=new TSpeechDLAudiogram(br);
			}
			SpeechSRTAudiogram=new TSpeechSRTAudiogram[12];
			for (int nIndex=0; nIndex<(int)12; nIndex++)
			{
				SpeechSRTAudiogram[nIndex]=new TSpeechSRTAudiogram(br);
			}
			SpeechMCLAudiogram=new TSpeechMCLAudiogram[12];
			for (int nIndex=0; nIndex<(int)12; nIndex++)
			{
				SpeechMCLAudiogram[nIndex]=new TSpeechMCLAudiogram(br);
			}
			SpeechUCLAudiogram=new TSpeechUCLAudiogram[12];
			for (int nIndex=0; nIndex<(int)12; nIndex++)
			{
				SpeechUCLAudiogram[nIndex]=new TSpeechUCLAudiogram(br);
			}
			ToneNotes=new TMeasurementNotes(br);
			SpeechNotes=new TMeasurementNotes(br);
			ToneAvgCalcValues=new TToneAvgCalcValues(br);
			
			// reads out extension data if any
			long nRemaining = br.BaseStream.Length - br.BaseStream.Position;
			if(nRemaining >0)
			{
				extensiondata=br.ReadBytes((int)nRemaining);
			}
			else
			{
				// Null rather than an empty array, so EncodeData then writes nothing after the
				// known sections.
				extensiondata=null;
			}			
		}

		/// <summary>
		/// Writes the sections in the order the reader constructor reads them; each array must have
		/// at least the length listed on the fields.
		/// </summary>
		public void EncodeData(NoahFrameworkUtility.BlobWriter bw) 
		{

			for (int nIndex=0; nIndex<18; nIndex++)
			{
				ToneTHRAudiogram[nIndex].EncodeData(bw);
			}
			for (int nIndex=0; nIndex<6; nIndex++)
			{
				ToneMCLAudiogram[nIndex].EncodeData(bw);
			}
			for (int nIndex=0; nIndex<6; nIndex++)
			{
				ToneUCLAudiogram[nIndex].EncodeData(bw);
			}
			ABLBAudiogram[0].EncodeData(bw);
			StengerAudiogram[0].EncodeData(bw);
			for (int nIndex=0; nIndex<2; nIndex++)
			{
				DLIAudiogram[nIndex].EncodeData(bw);
			}
			for (int nIndex=0; nIndex<2; nIndex++)
			{
				DLFAudiogram[nIndex].EncodeData(bw);
			}
			for (int nIndex=0; nIndex<2; nIndex++)
			{
				SiSiAudiogram[nIndex].EncodeData(bw);
			}
			for (int nIndex=0; nIndex<2; nIndex++)
			{
				DecayAudiogram[nIndex].EncodeData(bw);
			}
			for (int nIndex=0; nIndex<12; nIndex++)
			{
				SpeechDLAudiogram[nIndex].EncodeData(bw);
			}
			for (int nIndex=0; nIndex<12; nIndex++)
			{
				SpeechSRTAudiogram[nIndex].EncodeData(bw);
			}
			for (int nIndex=0; nIndex<12; nIndex++)
			{
				SpeechMCLAudiogram[nIndex].EncodeData(bw);
			}
			for (int nIndex=0; nIndex<12; nIndex++)
			{
				SpeechUCLAudiogram[nIndex].EncodeData(bw);
			}
			ToneNotes.EncodeData(bw);
			SpeechNotes.EncodeData(bw);
			ToneAvgCalcValues.EncodeData(bw);

			// writes extension data if any
			if (extensiondata != null)
			{
				// BinaryWriter.Write(byte[]) writes the raw bytes with no length prefix, which is
				// why the reader constructor simply takes everything left in the stream.
				bw.Write(extensiondata);
			}
		}

		/// <summary>
		/// Starts a new collection and compares the sections in layout order, passing the same
		/// collection down; extensiondata is not looked at, so trailing bytes play no part in the
		/// result.
		/// </summary>
		public StringCollection Compare(TAudioSession200 ts)
		{
			StringCollection sc=new StringCollection();
			for (int nIndex=0; nIndex<18; nIndex++)
			{
				ToneTHRAudiogram[nIndex].Compare(ts.ToneTHRAudiogram[nIndex], nIndex, ref sc);
			}
			for (int nIndex=0; nIndex<6; nIndex++)
			{
				ToneMCLAudiogram[nIndex].Compare(ts.ToneMCLAudiogram[nIndex], nIndex, ref sc);
			}
			for (int nIndex=0; nIndex<6; nIndex++)
			{
				ToneUCLAudiogram[nIndex].Compare(ts.ToneUCLAudiogram[nIndex], nIndex, ref sc);
			}
			// ABLB and Stenger have a single slot each, so their Compare takes no index.
			ABLBAudiogram[0].Compare(ts.ABLBAudiogram[0], ref sc);
			StengerAudiogram[0].Compare(ts.StengerAudiogram[0], ref sc);
			for (int nIndex=0; nIndex<2; nIndex++)
			{
				DLIAudiogram[nIndex].Compare(ts.DLIAudiogram[nIndex], nIndex, ref sc);
			}
			for (int nIndex=0; nIndex<2; nIndex++)
			{
				DLFAudiogram[nIndex].Compare(ts.DLFAudiogram[nIndex], nIndex, ref sc);
			}
			for (int nIndex=0; nIndex<2; nIndex++)
			{
				SiSiAudiogram[nIndex].Compare(ts.SiSiAudiogram[nIndex], nIndex, ref sc);
			}
			for (int nIndex=0; nIndex<2; nIndex++)
			{
				DecayAudiogram[nIndex].Compare(ts.DecayAudiogram[nIndex], nIndex, ref sc);
			}
			for (int nIndex=0; nIndex<12; nIndex++)
			{
				SpeechDLAudiogram[nIndex].Compare(ts.SpeechDLAudiogram[nIndex], nIndex, ref sc);
			}
			for (int nIndex=0; nIndex<12; nIndex++)
			{
				SpeechSRTAudiogram[nIndex].Compare(ts.SpeechSRTAudiogram[nIndex], nIndex, ref sc);
			}
			for (int nIndex=0; nIndex<12; nIndex++)
			{
				SpeechMCLAudiogram[nIndex].Compare(ts.SpeechMCLAudiogram[nIndex], nIndex, ref sc);
			}
			for (int nIndex=0; nIndex<12; nIndex++)
			{
				SpeechUCLAudiogram[nIndex].Compare(ts.SpeechUCLAudiogram[nIndex], nIndex, ref sc);
			}
			ToneNotes.Compare(ts.ToneNotes, ref sc);
			SpeechNotes.Compare(ts.SpeechNotes, ref sc);
			ToneAvgCalcValues.Compare(ts.ToneAvgCalcValues, ref sc);
			return sc;
		}
	}

	public class ParseAudiogramActionData200
	{
		/// <summary>
		/// Wraps the array in a MemoryStream and builds the session from it. A null array throws
		/// ArgumentNullException from MemoryStream, and any exception is traced and rethrown with
		/// throw;, keeping its stack, so a returned session is never null.
		/// </summary>
		public static TAudioSession200 ParseData(byte[] _data)
		{
			TAudioSession200 ts=null;
			try 
			{
				using (System.IO.MemoryStream ms = new System.IO.MemoryStream(_data))
				{
					using (NoahFrameworkUtility.BlobReader br = new NoahFrameworkUtility.BlobReader(ms))
					{
						ts = new TAudioSession200(br);
					}
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e);
				throw;
			}
			return ts;
		}
		public static byte[] EncodeData(TAudioSession200 _data)
		{
			try 
			{
				using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
				{
					using (NoahFrameworkUtility.BlobWriter bw = new NoahFrameworkUtility.BlobWriter(ms))
					{
						_data.EncodeData(bw);
					}
					// ToArray runs after the BlobWriter has been disposed, which flushes it and
					// closes the stream; a MemoryStream still allows ToArray once closed.
					return ms.ToArray();
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e);
				throw;
			}
		}

		/// <summary>
		/// Parses both blobs in full before comparing, so a failure in either one ends the call
		/// with the traced exception instead of a partial list.
		/// </summary>
		public static StringCollection CompareAudiogramBlobs(byte[] a1, byte[] a2)
		{
			try 
			{
				TAudioSession200 ts1 = ParseData(a1);
				TAudioSession200 ts2 = ParseData(a2);
				return ts1.Compare(ts2);
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e);
				throw;
			}
		}

	}
}
