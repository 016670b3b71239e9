/*
 * Defines hearing-test records (points and the audiograms that hold them) that read themselves
 * from a BlobReader, write themselves to a BlobWriter, and compare themselves field by field. Each
 * audiogram holds a TMeasCond followed by a fixed-length Curve array of points. The BlobReader
 * constructor consumes the condition and then every point in array order, and EncodeData emits
 * them in the same order, so reading and writing must stay in lockstep. Compare walks two
 * instances in parallel and appends one line "path.Field thisValue otherValue" to a shared
 * StringCollection for each field that differs.
 */
using System.Collections.Specialized;
using NoahFrameworkUtility;
namespace Audiogram200
{
	/// <summary>
	/// Tone point stored as five 16-bit values in the order Freq1, Intensity1, Freq2, Intensity2,
	/// Status.
	/// </summary>
	public class TTonePoint
	{
		public short Freq1;
		public short Intensity1;
		public short Freq2;
		public short Intensity2;
		public TPointStatus Status;

		/// <summary>
		/// Fills fixed non-zero values, so a fresh point compared against one read from a blob
		/// reports every field that differs from these values.
		/// </summary>
		public TTonePoint()
		{
			this.Freq1 = 125;
			this.Intensity1 = 12;
			this.Freq2 = 250;
			this.Intensity2 = 24;
			this.Status = TPointStatus.ps_AlwaysResponse;
		}

		/// <summary>
		/// Fields are read in exactly the order EncodeData writes them. Any change to one must be
		/// mirrored in the other, or every later point in the blob shifts. Status is read unsigned
		/// and then cast to short in the default unchecked context, so a raw 65535 becomes -1
		/// before it is converted to the enum.
		/// </summary>
		public TTonePoint(BlobReader br)
		{
			Freq1 = br.ReadInt16();
			Intensity1 = br.ReadInt16();
			Freq2 = br.ReadInt16();
			Intensity2 = br.ReadInt16();
			this.Status = (TPointStatus)(short)br.ReadUInt16();
		}

		/// <summary>
		/// Status goes out as a short, which mirrors the unsigned-to-short cast on read.
		/// </summary>
		public void EncodeData(BlobWriter bw)
		{
			bw.Write(Freq1);
			bw.Write(Intensity1);
			bw.Write(Freq2);
			bw.Write(Intensity2);
			bw.Write((short)this.Status);
		}
		/// <summary>
		/// The checks run Freq1, Freq2, Intensity1, Intensity2, Status, which is not the wire
		/// order, and lines are added in this check order. For example, with s = "X", Freq1 125
		/// here and 250 there add "X.Freq1 125 250". Status is appended through its enum string
		/// form. A null argument throws on the first field access.
		/// </summary>
		internal void Compare(TTonePoint tTonePoint, string s, ref StringCollection sc)
		{
			if (this.Freq1 != tTonePoint.Freq1)
			{
				sc.Add(s + ".Freq1 " + this.Freq1 + " " + tTonePoint.Freq1);
			}
			if (this.Freq2 != tTonePoint.Freq2)
			{
				sc.Add(s + ".Freq2 " + this.Freq2 + " " + tTonePoint.Freq2);
			}
			if (this.Intensity1 != tTonePoint.Intensity1)
			{
				sc.Add(s + ".Intensity1 " + this.Intensity1 + " " + tTonePoint.Intensity1);
			}
			if (this.Intensity2 != tTonePoint.Intensity2)
			{
				sc.Add(s + ".Intensity2 " + this.Intensity2 + " " + tTonePoint.Intensity2);
			}
			if (this.Status != tTonePoint.Status)
			{
				sc.Add(s + ".Status " + this.Status + " " + tTonePoint.Status);
			}
		}
	}

	/// <summary>
	/// A measurement condition plus exactly 24 tone points. The constructors, EncodeData and
	/// Compare all assume that count.
	/// </summary>
	public class TToneTHRAudiogram
	{
		public TMeasCond MeasCond;
		public TTonePoint[] Curve;// array [0..23] of TTonePoint;


		public TToneTHRAudiogram()
		{
			this.MeasCond = new TMeasCond();
			this.Curve = new TTonePoint[24];
			for (int i = 0; i < 24; i++)
			{
				Curve[i] = new TTonePoint();
			}
		}

		/// <summary>
		/// The condition must be read before the points because it precedes them in the blob.
		/// </summary>
		public TToneTHRAudiogram(BlobReader br)
		{
			this.MeasCond = new TMeasCond(br);
			this.Curve = new TTonePoint[24];
			for (int i = 0; i < 24; i++)
			{
				Curve[i] = new TTonePoint(br);
			}
		}

		public void EncodeData(BlobWriter bw)
		{
			this.MeasCond.EncodeData(bw);
			for (int i = 0; i < 24; i++)
			{
				Curve[i].EncodeData(bw);
			}
		}

		/// <summary>
		/// i only labels the output, as in "TToneTHRAudiogram[2].Curve[5].Freq1 …". Points are
		/// paired by position k, so the other audiogram's Curve must be at least as long as this
		/// one, or indexing throws.
		/// </summary>
		internal void Compare(TToneTHRAudiogram tToneTHRAudiogram, int i, ref StringCollection sc)
		{
			this.MeasCond.Compare(tToneTHRAudiogram.MeasCond, "TToneTHRAudiogram[" + i + "].TMeasCond", ref sc);
			int k = 0;
			foreach (TTonePoint tTonePoint in Curve)
			{
				string s = "TToneTHRAudiogram[" + i + "].Curve[" + k + "]";
				tTonePoint.Compare(tToneTHRAudiogram.Curve[k], s, ref sc);
				k++;
			}
		}
	}

	/// <summary>
	/// Same layout and behaviour as the threshold audiogram: a condition, then 24 tone points.
	/// </summary>
	public class TToneMCLAudiogram
	{
		public TMeasCond MeasCond;
		public TTonePoint[] Curve;// array [0..23] of TTonePoint;


		public TToneMCLAudiogram()
		{
			this.MeasCond = new TMeasCond();
			this.Curve = new TTonePoint[24];
			for (int i = 0; i < 24; i++)
			{
				Curve[i] = new TTonePoint();
			}
		}

		public TToneMCLAudiogram(BlobReader br)
		{
			this.MeasCond = new TMeasCond(br);
			this.Curve = new TTonePoint[24];
			for (int i = 0; i < 24; i++)
			{
				Curve[i] = new TTonePoint(br);
			}
		}

		public void EncodeData(BlobWriter bw)
		{
			this.MeasCond.EncodeData(bw);
			for (int i = 0; i < 24; i++)
			{
				Curve[i].EncodeData(bw);
			}
		}

		/// <summary>
		/// Output paths carry the "TToneMCLAudiogram[i]" prefix, so results from several audiograms
		/// can share one collection.
		/// </summary>
		internal void Compare(TToneMCLAudiogram tToneMCLAudiogram, int i, ref StringCollection sc)
		{
			this.MeasCond.Compare(tToneMCLAudiogram.MeasCond, "TToneMCLAudiogram[" + i + "].TMeasCond", ref sc);
			int k = 0;
			foreach (TTonePoint tTonePoint in Curve)
			{
				string s = "TToneMCLAudiogram[" + i + "].Curve[" + k + "]";
				tTonePoint.Compare(tToneMCLAudiogram.Curve[k], s, ref sc);
				k++;
			}
		}
	}

	/// <summary>
	/// Same layout again: a condition followed by 24 tone points.
	/// </summary>
	public class TToneUCLAudiogram
	{
		public TMeasCond MeasCond;
		public TTonePoint[] Curve;// array [0..23] of TTonePoint;


		public TToneUCLAudiogram()
		{
			this.MeasCond = new TMeasCond();
			this.Curve = new TTonePoint[24];
			for (int i = 0; i < 24; i++)
			{
				Curve[i] = new TTonePoint();
			}
		}

		public TToneUCLAudiogram(BlobReader br)
		{
			this.MeasCond = new TMeasCond(br);
			this.Curve = new TTonePoint[24];
			for (int i = 0; i < 24; i++)
			{
				Curve[i] = new TTonePoint(br);
			}
		}

		public void EncodeData(BlobWriter bw)
		{
			this.MeasCond.EncodeData(bw);
			for (int i = 0; i < 24; i++)
			{
				Curve[i].EncodeData(bw);
			}
		}

		/// <summary>
		/// Pairs points by position and labels them with the "TToneUCLAudiogram[i]" prefix.
		/// </summary>
		internal void Compare(TToneUCLAudiogram tToneUCLAudiogram, int i, ref StringCollection sc)
		{
			this.MeasCond.Compare(tToneUCLAudiogram.MeasCond, "TToneUCLAudiogram[" + i + "].TMeasCond", ref sc);
			int k = 0;
			foreach (TTonePoint tTonePoint in Curve)
			{
				string s = "TToneUCLAudiogram[" + i + "].Curve[" + k + "]";
				tTonePoint.Compare(tToneUCLAudiogram.Curve[k], s, ref sc);
				k++;
			}
		}
	}

	/// <summary>
	/// Unlike the other tone audiograms, this curve holds 192 points. After the condition, the blob
	/// therefore carries 192 × 5 = 960 point values.
	/// </summary>
	public class TABLBAudiogram
	{
		public TMeasCond MeasCond;
		public TTonePoint[] Curve;

		public TABLBAudiogram()
		{
			MeasCond = new TMeasCond();
			Curve = new TTonePoint[192];
			for (int i = 0; i < 192; i++)
				Curve[i] = new TTonePoint();

		}

		/// <summary>
		/// Reads 192 points, so the blob must have been written by an instance with the same count.
		/// </summary>
		public TABLBAudiogram(BlobReader br)
		{
			MeasCond = new TMeasCond(br);
			Curve = new TTonePoint[192];
			for (int i = 0; i < 192; i++)
				Curve[i] = new TTonePoint(br);
		}

		public void EncodeData(BlobWriter bw)
		{
			this.MeasCond.EncodeData(bw);
			for (int i = 0; i < 192; i++)
			{
				Curve[i].EncodeData(bw);
			}
		}

		/// <summary>
		/// Takes no index, so every path starts with the fixed "TABLBAudiogram" prefix.
		/// </summary>
		public void Compare(TABLBAudiogram audiogram, ref StringCollection collection)
		{
			this.MeasCond.Compare(audiogram.MeasCond, "TABLBAudiogram.TMeasCond", ref collection);
			int j = 0;
			foreach (TTonePoint audPoint in Curve)
			{
				string s = "TABLBAudiogram.Curve[" + j + "]";
				audPoint.Compare(audiogram.Curve[j], s, ref collection);
				j++;
			}
		}
	}

	/// <summary>
	/// A condition plus 24 tone points, in the same wire layout as the other tone audiograms.
	/// </summary>
	public class TStengerAudiogram
	{
		public TMeasCond MeasCond;
		public TTonePoint[] Curve;

		public TStengerAudiogram()
		{
			this.MeasCond = new TMeasCond();
			this.Curve = new TTonePoint[24];
			for (int i = 0; i < 24; i++)
			{
				this.Curve[i] = new TTonePoint();
			}
		}

		public TStengerAudiogram(BlobReader br)
		{
			this.MeasCond = new TMeasCond(br);
			this.Curve = new TTonePoint[24];
			for (int i = 0; i < 24; i++)
			{
				this.Curve[i] = new TTonePoint(br);
			}
		}

		public void EncodeData(BlobWriter bw)
		{
			this.MeasCond.EncodeData(bw);
			for (int i = 0; i < 24; i++)
			{
				Curve[i].EncodeData(bw);
			}
		}

		/// <summary>
		/// Has no index parameter. Paths use the fixed "TStengerAudiogram" prefix.
		/// </summary>
		internal void Compare(TStengerAudiogram tStengerAudiogram, ref StringCollection sc)
		{
			this.MeasCond.Compare(tStengerAudiogram.MeasCond, "TStengerAudiogram.TMeasCond", ref sc);
			int j = 0;
			foreach (TTonePoint tTonePoint in Curve)
			{
				string s = "TStengerAudiogram.Curve[" + j + "]";
				tTonePoint.Compare(tStengerAudiogram.Curve[j], s, ref sc);
				j++;
			}
		}
	}

	/// <summary>
	/// Like TTonePoint, but with ModSize inserted between Intensity2 and Status, giving six values
	/// per point.
	/// </summary>
	public class TDLIPoint
	{
		public short Freq1;
		public short Intensity1;
		public short Freq2;
		public short Intensity2;
		public short ModSize;
		public TPointStatus Status;

		/// <summary>
		/// Defaults differ from TTonePoint, including a Status of ps_User3.
		/// </summary>
		public TDLIPoint()
		{
			this.Freq1 = 300;
			this.Intensity1 = 11;
			this.Freq2 = 600;
			this.Intensity2 = 22;
			this.ModSize = 23;
			this.Status = TPointStatus.ps_User3;
		}

		/// <summary>
		/// ModSize is fifth on the wire and Status is last. The Status cast works as in TTonePoint.
		/// </summary>
		public TDLIPoint(BlobReader br)
		{
			Freq1 = br.ReadInt16();
			Intensity1 = br.ReadInt16();
			Freq2 = br.ReadInt16();
			Intensity2 = br.ReadInt16();
			ModSize = br.ReadInt16();
			this.Status = (TPointStatus)(short)br.ReadUInt16();
		}

		public void EncodeData(BlobWriter bw)
		{
			bw.Write(Freq1);
			bw.Write(Intensity1);
			bw.Write(Freq2);
			bw.Write(Intensity2);
			bw.Write(ModSize);
			bw.Write((short)this.Status);
		}

		/// <summary>
		/// ModSize is checked last even though it is fifth on the wire, so its difference line
		/// follows the Status line.
		/// </summary>
		public void Compare(TDLIPoint point, string s, ref StringCollection collection)
		{
			if (this.Freq1 != point.Freq1)
			{
				collection.Add(s + ".Freq1 " + this.Freq1 + " " + point.Freq1);
			}
			if (this.Freq2 != point.Freq2)
			{
				collection.Add(s + ".Freq2 " + this.Freq2 + " " + point.Freq2);
			}
			if (this.Intensity1 != point.Intensity1)
			{
				collection.Add(s + ".Intensity1 " + this.Intensity1 + " " + point.Intensity1);
			}
			if (this.Intensity2 != point.Intensity2)
			{
				collection.Add(s + ".Intensity2 " + this.Intensity2 + " " + point.Intensity2);
			}
			if (this.Status != point.Status)
			{
				collection.Add(s + ".Status " + this.Status + " " + point.Status);
			}
			if (this.ModSize != point.ModSize)
			{
				collection.Add(s + ".ModSize " + this.ModSize + " " + point.ModSize);
			}
		}
	}

	/// <summary>
	/// A condition plus 24 DLI points of six values each.
	/// </summary>
	public class TDLIAudiogram
	{
		public TMeasCond MeasCond;
		public TDLIPoint[] Curve; // array [0..23] of TDLIPoint;


		public TDLIAudiogram()
		{
			this.MeasCond = new TMeasCond();
			this.Curve = new TDLIPoint[24];
			for (int i = 0; i < 24; i++)
			{
				Curve[i] = new TDLIPoint();
			}
		}

		public TDLIAudiogram(BlobReader br)
		{
			this.MeasCond = new TMeasCond(br);
			this.Curve = new TDLIPoint[24];
			for (int i = 0; i < 24; i++)
			{
				Curve[i] = new TDLIPoint(br);
			}
		}

		public void EncodeData(BlobWriter bw)
		{
			this.MeasCond.EncodeData(bw);
			for (int i = 0; i < 24; i++)
			{
				Curve[i].EncodeData(bw);
			}
		}

		/// <summary>
		/// i is accepted but not placed in the paths, so differences from different audiograms
		/// carry the same "TDLIAudiogram" labels.
		/// </summary>
		internal void Compare(TDLIAudiogram tDLIAudiogram, int i, ref StringCollection sc)
		{
			this.MeasCond.Compare(tDLIAudiogram.MeasCond, "TDLIAudiogram.TMeasCond", ref sc);
			int j = 0;
			foreach (TDLIPoint tDLIPoint in Curve)
			{
				string s = "TDLIAudiogram.Curve[" + j + "]";
				tDLIPoint.Compare(tDLIAudiogram.Curve[j], s, ref sc);
				j++;
			}
		}
	}

	/// <summary>
	/// Same six-value layout as TDLIPoint (Freq1, Intensity1, Freq2, Intensity2, ModSize, Status),
	/// with different defaults.
	/// </summary>
	public class TDLFPoint
	{
		public short Freq1;
		public short Intensity1;
		public short Freq2;
		public short Intensity2;
		public short ModSize;
		public TPointStatus Status;

		public TDLFPoint()
		{
			this.Freq1 = 1000;
			this.Intensity1 = 33;
			this.Freq2 = 2000;
			this.Intensity2 = 44;
			this.ModSize = 12;
			this.Status = TPointStatus.ps_User1;
		}

		/// <summary>
		/// Status is read unsigned and cast through short, as in the other point types.
		/// </summary>
		public TDLFPoint(BlobReader br)
		{
			Freq1 = br.ReadInt16();
			Intensity1 = br.ReadInt16();
			Freq2 = br.ReadInt16();
			Intensity2 = br.ReadInt16();
			ModSize = br.ReadInt16();
			this.Status = (TPointStatus)(short)br.ReadUInt16();
		}

		public void EncodeData(BlobWriter bw)
		{
			bw.Write(Freq1);
			bw.Write(Intensity1);
			bw.Write(Freq2);
			bw.Write(Intensity2);
			bw.Write(ModSize);
			bw.Write((short)this.Status);
		}

		/// <summary>
		/// Check order puts Status before ModSize, which differs from the wire order.
		/// </summary>
		public void Compare(TDLFPoint point, string s, ref StringCollection collection)
		{
			if (this.Freq1 != point.Freq1)
			{
				collection.Add(s + ".Freq1 " + this.Freq1 + " " + point.Freq1);
			}
			if (this.Freq2 != point.Freq2)
			{
				collection.Add(s + ".Freq2 " + this.Freq2 + " " + point.Freq2);
			}
			if (this.Intensity1 != point.Intensity1)
			{
				collection.Add(s + ".Intensity1 " + this.Intensity1 + " " + point.Intensity1);
			}
			if (this.Intensity2 != point.Intensity2)
			{
				collection.Add(s + ".Intensity2 " + this.Intensity2 + " " + point.Intensity2);
			}
			if (this.Status != point.Status)
			{
				collection.Add(s + ".Status " + this.Status + " " + point.Status);
			}
			if (this.ModSize != point.ModSize)
			{
				collection.Add(s + ".ModSize " + this.ModSize + " " + point.ModSize);
			}
		}
	}

	/// <summary>
	/// A condition plus 24 DLF points.
	/// </summary>
	public class TDLFAudiogram
	{
		public TMeasCond MeasCond;
		public TDLFPoint[] Curve; // array [0..23] of TDLFPoint;


		public TDLFAudiogram()
		{
			this.MeasCond = new TMeasCond();
			this.Curve = new TDLFPoint[24];
			for (int i = 0; i < 24; i++)
			{
				Curve[i] = new TDLFPoint();
			}
		}

		public TDLFAudiogram(BlobReader br)
		{
			this.MeasCond = new TMeasCond(br);
			this.Curve = new TDLFPoint[24];
			for (int i = 0; i < 24; i++)
			{
				Curve[i] = new TDLFPoint(br);
			}
		}

		public void EncodeData(BlobWriter bw)
		{
			this.MeasCond.EncodeData(bw);
			for (int i = 0; i < 24; i++)
			{
				Curve[i].EncodeData(bw);
			}
		}

		/// <summary>
		/// i is not used in the labels. Points are paired by position j.
		/// </summary>
		internal void Compare(TDLFAudiogram tDLFAudiogram, int i, ref StringCollection sc)
		{
			this.MeasCond.Compare(tDLFAudiogram.MeasCond, "TDLFAudiogram.TMeasCond", ref sc);
			int j = 0;
			foreach (TDLFPoint tDLFPoint in Curve)
			{
				string s = "TDLFAudiogram.Curve[" + j + "]";
				tDLFPoint.Compare(tDLFAudiogram.Curve[j], s, ref sc);
				j++;
			}
		}
	}

	/// <summary>
	/// Seven 16-bit values with no Status field: Freq1, Intensity1, Freq2, Intensity2, ModSize,
	/// NOFHits, NOFIncrements.
	/// </summary>
	public class TSiSiPoint
	{
		public short Freq1;
		public short Intensity1;
		public short Freq2;
		public short Intensity2;
		public short ModSize;
		public short NOFHits;
		public short NOFIncrements;

		public TSiSiPoint()
		{
			this.Freq1 = 5555;
			this.Intensity1 = 2345;
			this.Freq2 = 3546;
			this.Intensity2 = 134;
			this.ModSize = 22;
			this.NOFHits = 55;
			this.NOFIncrements = 12;
		}

		/// <summary>
		/// NOFHits and NOFIncrements follow ModSize and must stay in that order to match
		/// EncodeData.
		/// </summary>
		public TSiSiPoint(BlobReader br)
		{
			Freq1 = br.ReadInt16();
			Intensity1 = br.ReadInt16();
			Freq2 = br.ReadInt16();
			Intensity2 = br.ReadInt16();
			ModSize = br.ReadInt16();

			NOFHits = br.ReadInt16();
			NOFIncrements = br.ReadInt16();
		}

		public void EncodeData(BlobWriter bw)
		{
			bw.Write(Freq1);
			bw.Write(Intensity1);
			bw.Write(Freq2);
			bw.Write(Intensity2);
			bw.Write(ModSize);
			bw.Write(NOFHits);
			bw.Write(NOFIncrements);
		}

		/// <summary>
		/// Reports NOFHits before ModSize and NOFIncrements last, which differs from the wire
		/// order.
		/// </summary>
		internal void Compare(TSiSiPoint tSiSiPoint, string s, ref StringCollection sc)
		{
			if (this.Freq1 != tSiSiPoint.Freq1)
			{
				sc.Add(s + ".Freq1 " + this.Freq1 + " " + tSiSiPoint.Freq1);
			}
			if (this.Freq2 != tSiSiPoint.Freq2)
			{
				sc.Add(s + ".Freq2 " + this.Freq2 + " " + tSiSiPoint.Freq2);
			}
			if (this.Intensity1 != tSiSiPoint.Intensity1)
			{
				sc.Add(s + ".Intensity1 " + this.Intensity1 + " " + tSiSiPoint.Intensity1);
			}
			if (this.Intensity2 != tSiSiPoint.Intensity2)
			{
				sc.Add(s + ".Intensity2 " + this.Intensity2 + " " + tSiSiPoint.Intensity2);
			}
			if (this.NOFHits != tSiSiPoint.NOFHits)
			{
				sc.Add(s + ".NOFHits " + this.NOFHits + " " + tSiSiPoint.NOFHits);
			}
			if (this.ModSize != tSiSiPoint.ModSize)
			{
				sc.Add(s + ".ModSize " + this.ModSize + " " + tSiSiPoint.ModSize);
			}
			if (this.NOFIncrements != tSiSiPoint.NOFIncrements)
			{
				sc.Add(s + ".NOFIncrements " + this.NOFIncrements + " " + tSiSiPoint.NOFIncrements);
			}
		}
	}

	/// <summary>
	/// A condition plus 24 SiSi points. The blob therefore carries 24 × 7 = 168 point values after
	/// the condition.
	/// </summary>
	public class TSiSiAudiogram
	{
		public TMeasCond MeasCond;
		public TSiSiPoint[] Curve;// array [0..23] of TSiSiPoint;


		public TSiSiAudiogram()
		{
			this.MeasCond = new TMeasCond();
			this.Curve = new TSiSiPoint[24];
			for (int i = 0; i < 24; i++)
			{
				Curve[i] = new TSiSiPoint();
			}
		}

		public TSiSiAudiogram(BlobReader br)
		{
			this.MeasCond = new TMeasCond(br);
			this.Curve = new TSiSiPoint[24];
			for (int i = 0; i < 24; i++)
			{
				Curve[i] = new TSiSiPoint(br);
			}
		}

		public void EncodeData(BlobWriter bw)
		{
			this.MeasCond.EncodeData(bw);
			for (int i = 0; i < 24; i++)
			{
				Curve[i].EncodeData(bw);
			}
		}

		/// <summary>
		/// i is not used in the labels. The other audiogram's Curve must have at least this one's
		/// length.
		/// </summary>
		internal void Compare(TSiSiAudiogram tSiSiAudiogram, int i, ref StringCollection sc)
		{
			this.MeasCond.Compare(tSiSiAudiogram.MeasCond, "TSiSiAudiogram.TMeasCond", ref sc);
			int j = 0;
			foreach (TSiSiPoint tSiSiPoint in Curve)
			{
				string s = "TSiSiAudiogram.Curve[" + j + "]";
				tSiSiPoint.Compare(tSiSiAudiogram.Curve[j], s, ref sc);
				j++;
			}
		}
	}

	/// <summary>
	/// Six 16-bit values: two frequency/intensity pairs, then StartTimeSec and EndTimeSec. There is
	/// no Status field.
	/// </summary>
	public class TDecayPoint
	{
		public short Freq1;
		public short Intensity1;
		public short Freq2;
		public short Intensity2;
		public short StartTimeSec;
		public short EndTimeSec;

		public TDecayPoint()
		{
			this.Freq1 = 1123;
			this.Intensity1 = 2123;
			this.Freq2 = 1233;
			this.Intensity2 = 1323;
			this.StartTimeSec = 3323;
			this.EndTimeSec = 1323;
		}

		/// <summary>
		/// Read order puts the start time before the end time, mirroring EncodeData.
		/// </summary>
		public TDecayPoint(BlobReader br)
		{
			Freq1 = br.ReadInt16();
			Intensity1 = br.ReadInt16();
			Freq2 = br.ReadInt16();
			Intensity2 = br.ReadInt16();
			StartTimeSec = br.ReadInt16();
			EndTimeSec = br.ReadInt16();
		}

		public void EncodeData(BlobWriter bw)
		{
			bw.Write(Freq1);
			bw.Write(Intensity1);
			bw.Write(Freq2);
			bw.Write(Intensity2);
			bw.Write(StartTimeSec);
			bw.Write(EndTimeSec);
		}


		/// <summary>
		/// Compares every one of the six fields and reports them in declaration order.
		/// </summary>
		internal void Compare(TDecayPoint tDecayPoint, string s, ref StringCollection sc)
		{
			if (this.Freq1 != tDecayPoint.Freq1)
			{
				sc.Add(s + ".Freq1 " + this.Freq1 + " " + tDecayPoint.Freq1);
			}
			if (this.Freq2 != tDecayPoint.Freq2)
			{
				sc.Add(s + ".Freq2 " + this.Freq2 + " " + tDecayPoint.Freq2);
			}
			if (this.Intensity1 != tDecayPoint.Intensity1)
			{
				sc.Add(s + ".Intensity1 " + this.Intensity1 + " " + tDecayPoint.Intensity1);
			}
			if (this.Intensity2 != tDecayPoint.Intensity2)
			{
				sc.Add(s + ".Intensity2 " + this.Intensity2 + " " + tDecayPoint.Intensity2);
			}
			if (this.StartTimeSec != tDecayPoint.StartTimeSec)
			{
				sc.Add(s + ".StartTimeSec " + this.StartTimeSec + " " + tDecayPoint.StartTimeSec);
			}
			if (this.EndTimeSec != tDecayPoint.EndTimeSec)
			{
				sc.Add(s + ".EndTimeSec " + this.EndTimeSec + " " + tDecayPoint.EndTimeSec);
			}
		}
	}

	/// <summary>
	/// Holds 50 decay points, not 24. The blob therefore carries 50 × 6 = 300 point values after
	/// the condition.
	/// </summary>
	public class TDecayAudiogram
	{
		public TMeasCond MeasCond;
		public TDecayPoint[] Curve;// array [0..49] of TDecayPoint;

		public TDecayAudiogram()
		{
			this.MeasCond = new TMeasCond();
			this.Curve = new TDecayPoint[50];
			for (int i = 0; i < 50; i++)
			{
				Curve[i] = new TDecayPoint();
			}
		}

		/// <summary>
		/// The loop bound of 50 must match EncodeData's, or reading runs past or stops short of the
		/// written data.
		/// </summary>
		public TDecayAudiogram(BlobReader br)
		{
			this.MeasCond = new TMeasCond(br);
			this.Curve = new TDecayPoint[50];
			for (int i = 0; i < 50; i++)
			{
				Curve[i] = new TDecayPoint(br);
			}
		}

		public void EncodeData(BlobWriter bw)
		{
			this.MeasCond.EncodeData(bw);
			for (int i = 0; i < 50; i++)
			{
				Curve[i].EncodeData(bw);
			}
		}

		/// <summary>
		/// Pairs points by position j, so the other Curve needs at least 50 entries. i is not used
		/// in the labels.
		/// </summary>
		internal void Compare(TDecayAudiogram tDecayAudiogram, int i, ref StringCollection sc)
		{
			this.MeasCond.Compare(tDecayAudiogram.MeasCond, "TDecayAudiogram.TMeasCond", ref sc);
			int j = 0;
			foreach (TDecayPoint tDecayPoint in Curve)
			{
				string s = "TDecayAudiogram.Curve[" + j + "]";
				tDecayPoint.Compare(tDecayAudiogram.Curve[j], s, ref sc);
				j++;
			}
		}
	}
	/// <summary>
	/// Speech point of four 16-bit values (Intensity1, Intensity2, ScorePct, Words) with no
	/// frequency or Status.
	/// </summary>
	public class TSpeechPoint
	{
		public short Intensity1;
		public short Intensity2;
		public short ScorePct;
		public short Words;

		public TSpeechPoint()
		{
			this.Intensity1 = 11;
			this.Intensity2 = 22;
			this.ScorePct = 33;
			this.Words = 44;
		}

		/// <summary>
		/// Reads the four values in the same order EncodeData writes them.
		/// </summary>
		public TSpeechPoint(BlobReader br)
		{
			Intensity1 = br.ReadInt16();
			Intensity2 = br.ReadInt16();
			ScorePct = br.ReadInt16();
			Words = br.ReadInt16();
		}

		public void EncodeData(BlobWriter bw)
		{
			bw.Write(Intensity1);
			bw.Write(Intensity2);
			bw.Write(ScorePct);
			bw.Write(Words);
		}

		/// <summary>
		/// Reports differences in declaration order. Values are appended as decimal text.
		/// </summary>
		internal void Compare(TSpeechPoint tSpeechPoint, string s, ref StringCollection sc)
		{
			if (this.Intensity1 != tSpeechPoint.Intensity1)
			{
				sc.Add(s + ".Intensity1 " + this.Intensity1 + " " + tSpeechPoint.Intensity1);
			}
			if (this.Intensity2 != tSpeechPoint.Intensity2)
			{
				sc.Add(s + ".Intensity2 " + this.Intensity2 + " " + tSpeechPoint.Intensity2);
			}
			if (this.ScorePct != tSpeechPoint.ScorePct)
			{
				sc.Add(s + ".ScorePct " + this.ScorePct + " " + tSpeechPoint.ScorePct);
			}
			if (this.Words != tSpeechPoint.Words)
			{
				sc.Add(s + ".Words " + this.Words + " " + tSpeechPoint.Words);
			}
		}
	}

}
