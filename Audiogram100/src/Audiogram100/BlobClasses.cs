/*
 * Defines the coded values for two audiogram layouts as short-backed enums, so every member fits a
 * 16-bit field. The Audiogram100 set numbers its real members from 1 upward and closes each list
 * with a Last member one past the final real value. The Audiogram200 set reuses most of those
 * codes, names 0 as an unknown value, leaves a gap after the built-in codes and puts three user
 * slots at 21 to 23. TToneAvg alone is laid out as single bits, so several frequencies can be
 * combined in one value.
 */
using NoahFrameworkUtility;


namespace Audiogram100
{
	public enum TAUXParm : short
	{
		/// <summary>
		/// Real members start at 1, so a zero value matches no member of this set; casting it still
		/// yields an enum value, only an unnamed one.
		/// </summary>
		NoAUXParm =1,
		MonoSyllabicWords=2,
		MultiSyllabicWords=3,
		DichoticWords=4,
		Freiburger=5,
		Reim =6,
		Numerals =7,
		/// <summary>
		/// LastAUXParm marks the end of the list: a loop from NoAUXParm while below LastAUXParm
		/// visits members 1 through 7.
		/// </summary>
		LastAUXParm=8,
	}
	
	public enum TCondition : short 
	{
		NoCondition=1,
		UnAided=2,
		Aided=3,
		LastCondition=4,
	}
		
	public enum TPointStatus : short 
	{
		NoStatus=1,
		AlwaysResponse=2,
		NoResponce=3,
		LastPointStatus=4,
	}
	
	public enum TPresentType : short 
	{
		NoPresentType=1,
		Continous=2,
		Pulse=3,
		ABLB=4,
		AM=5,
		FM=6,
		Impulse=7,
		SiSi=8,
		LastPresentType=9,
	}
	
	public enum TSignal : short 
	{
		NoSignal=1,
		Tone=2,
		Warble=3,
		NBN=4,
		SN=5,
		WN=6,
		PN=7,
		AUX=8,
		MIC=9,
		LastSignal=10,
	}
	
	public enum TSignalOutput : short 
	{
		NoSignalOutput=1,
		ACL=2,
		ACR=3,
		ACBin=4,
		BCL=5,
		BCR=6,
		BCBin=7,
		FFL=8,
		FFR=9,
		FFBin=10,
		IPL=11,
		IPR=12,
		IPBin=13,
		LastSignalOutput=14,
	}
	
	public enum TTransCalStand : short 
	{
		NoTransCalStand=1,
		ISO389=2,
		ISO389_FFEQ=3,
		ISO7566=4,
		ISO7566_FFEQ=5,
		ISO8798=6,
		ISO8798_FFEQ=7,
		ISO226=8,
		ISO226_FFEQ=9,
		ANSIS36=10,
		ANSIS36_FFEQ=11,
		LastTransCalStand=12,
	}
	
	public enum TTransType : short {
		NoTransType=1,
		TDH39=2,
		HDA200=3,
		EARTONE3A=4,
		DT48=5,
		TDH49=6,
		B71=7,
		B72=8,
		Beoton=9,
		Holmberg=10,
		LastTransType=11,
	}
	
	public enum TdbWeighting : short
	{
		NodBWeighting=1,
		HTL=2,
		SPL=3,
		ABS=4,
		CSL=5,
		LastdBWeighting=6, 
	}
}
namespace Audiogram200
{
	public enum TAUXParm : short
	{
		/// <summary>
		/// Zero has a name in this set, so a default-initialised field reads as ta_Unknown instead
		/// of an unnamed value.
		/// </summary>
		ta_Unknown=0, 
		ta_NoAUXParm=1,
		ta_MonoSyllabicWords=2,
		ta_MultiSyllabicWords=3,
		ta_DichoticWords=4,
		ta_Freiburger=5,
		ta_Reim =6,
		ta_Numerals =7,
		ta_SpondaicWords=8,
		ta_ConversationalSpeech=9,
		ta_PhoneticallyBalanced=10,
		ta_SentenceMaterial=11,
		ta_BodyParts=12,
		/// <summary>
		/// Built-in codes stop at 12 and user codes start at 21, leaving 13 to 20 unassigned, so a
		/// new built-in code placed there would not clash with the user slots.
		/// </summary>
		ta_User1=21,
		ta_User2=22,
		ta_User3=23,
	}

	public enum THICondition : short
	{
		hc_Unknown=0, 
		hc_NoCondition=1,
		hc_UnAided=2,
		hc_Aided1=3,
		hc_Aided2=4,
		hc_User1=21,
		hc_User2=22,
		hc_User3=23, 
	}

	public enum TPointStatus : short 
	{
		ps_Unknown=0,
		ps_NoStatus=1,
		ps_AlwaysResponse=2,
		ps_NoResponse=3,
		ps_NotMeasureable=4,
		ps_DidNotTest=5,
		ps_CouldNotTest=6,
		ps_User1=21,
		ps_User2=22,
		ps_User3=23,
	}
	
	public enum TPresentType : short 
	{
		pt_Unknown=0, 
		pt_NoPresentType=1,
		pt_Continuos=2,
		pt_Pulse=3,
		pt_ABLB=4,
		pt_AM=5,
		pt_FM=6,
		pt_Impulse=7,
		pt_SiSi=8,
		pt_User1=21,
		pt_User2=22,
		pt_User3=23,
	}

	public enum TSignalOutput : short 
	{
		so_Unknown=0, 
		so_NoSignalOutput=1,
		so_ACL=2,
		so_ACR=3,
		so_ACBin=4,
		so_BCL=5,
		so_BCR=6,
		so_BCBin=7,
		so_FFL=8,
		so_FFR=9,
		so_FFBin=10,
		so_IPL=11,
		so_IPR=12,
		so_IPBin=13,
		so_User1=21,
		so_User2=22,
		so_User3=23,
	}
	
	public enum TSignalType : short
	{
		st_Unknown=0,
		st_NoSignal=1,
		st_Tone=2,
		st_Warble=3,
		st_NBN=4,
		st_SN=5,
		st_WN=6,
		st_PN=7,
		st_AUX=8,
		st_MIC=9,
		st_User1=21,
		st_User2=22,
		st_User3=23,
	}
	
	public enum TToneAvg : short
	{
		/// <summary>
		/// Each member is a distinct power of two, so an average over several frequencies is their
		/// bitwise OR: pta_500 | pta_1000 | pta_2000 gives 4 + 16 + 64 = 84.
		/// </summary>
		pta_125=1,
		pta_250=2,
		pta_500=4,
		pta_750=8,
		pta_1000=16,
		pta_1500=32,
		pta_2000=64,
		pta_3000=128,
		pta_4000=256,
		pta_6000=512,
		pta_8000=1024,
		pta_12000=2048,
		pta_16000=4096,
		pta_User1=8192,
		/// <summary>
		/// 16384 is the highest single bit a short can hold; the next bit, 32768, exceeds short's
		/// maximum of 32767 and could not be a member here.
		/// </summary>
		pta_User2=16384,
	}
	
	public enum TSpeechThresholdType : short
	{
		th_Unknown=0,
		th_NotUsed=1,
		th_SRT=2,
		th_SDT=3,
		th_SAT=4,
		th_User1=21,
		th_User2=22,
		th_User3=23,
	}
		
	public enum TTransCalStand : short 
	{
		tc_Unknown=0, 
		tc_NoTransCalStand=1,
		tc_ISO389=2,
		tc_ISO389_FFEQ=3,
		tc_ISO7566=4,
		tc_ISO7566_FFEQ=5,
		tc_ISO8798=6,
		tc_ISO8798_FFEQ=7,
		tc_ISO226=8,
		tc_ISO226_FFEQ=9,
		tc_ANSIS36=10,
		tc_ANSIS36_FFEQ=11,
		tc_User1=21,
		tc_User2=22,
		tc_User3=23,
	}
	
	public enum TTransType : short {
		tt_Unknown=0,
		tt_NoTransType=1,
		tt_TDH39=2,
		tt_HDA200=3,
		tt_EARTONE3A=4,
		tt_DT48=5,
		tt_TDH49=6,
		tt_B71=7,
		tt_B72=8,
		tt_Beoton=9,
		tt_Holmberg=10,
		tt_User1=21,
		tt_User2=22,
		tt_User3=23,
	}
	
	public enum TdBWeighting : short
	{
		dw_Unknown=0,
		dw_NodBWeighting=1,
		dw_HTL=2,
		dw_SPL=3,
		dw_ABS=4,
		dw_CSL=5, 
		dw_User1=21,
		dw_User2=22,
		dw_User3=23,  
	}
}
