/*
 * Holds refrigerant-cycle, air-side, option and distribution settings for the shared Variables
 * object as properties that a data-contract serializer reads and writes. Each property is a plain
 * pass-through to a backing field, so its setter does no validation, clamping or conversion, and
 * no property updates another. The two circuit-splitter and two distribution properties are the
 * exception: their setters build a new object from the incoming value. Where a DataMember gives a
 * Name, that string is the serialized key; otherwise the key is the property name itself.
 */
using System.Runtime.Serialization;

namespace welveVia;

internal partial class Variables
{
	/// <summary>
	/// No Name is given, so the serialized key is the property name; renaming this property changes
	/// the key, and data saved under the old name would no longer bind to it.
	/// </summary>
	[DataMember]
	internal int NUM_NIP_4R
	{
		get
		{
			return numNip4r;
		}
		set
		{
			numNip4r = value;
		}
	}

	/// <summary>
	/// Strings are stored exactly as assigned, including null or empty, with no trimming.
	/// </summary>
	[DataMember]
	internal string TH_REFR
	{
		get
		{
			return thRefr;
		}
		set
		{
			thRefr = value;
		}
	}

	/// <summary>
	/// Because the key is fixed by Name, this C# property can be renamed without affecting stored
	/// data, but the Name string itself must stay the same.
	/// </summary>
	[DataMember(Name = "TH_CP_DW")]
	internal double ThCpDownstream
	{
		get
		{
			return thCpDownstream;
		}
		set
		{
			thCpDownstream = value;
		}
	}

	/// <summary>
	/// This key has no Name and so follows the property's spelling, unlike its renamed neighbours.
	/// </summary>
	[DataMember]
	internal double TH_TITOLO
	{
		get
		{
			return thTitolo;
		}
		set
		{
			thTitolo = value;
		}
	}

	[DataMember(Name = "TH_ST_SG")]
	internal double ThStartSuctionSg
	{
		get
		{
			return thStartSuctionSg;
		}
		set
		{
			thStartSuctionSg = value;
		}
	}

	[DataMember]
	internal double TH_EV_T_MID
	{
		get
		{
			return thEvTMid;
		}
		set
		{
			thEvTMid = value;
		}
	}

	/// <summary>
	/// The EP, ET, EH and ED keys each come in _SG, _DW and _LQ variants, making twelve independent
	/// doubles; setting one never recomputes any of the others.
	/// </summary>
	[DataMember(Name = "TH_EP_DW")]
	internal double ThEvapPressureDown
	{
		get
		{
			return thEvapPressureDown;
		}
		set
		{
			thEvapPressureDown = value;
		}
	}

	[DataMember(Name = "TH_EP_SG")]
	internal double ThEvapPressureSg
	{
		get
		{
			return thEvapPressureSg;
		}
		set
		{
			thEvapPressureSg = value;
		}
	}

	[DataMember(Name = "TH_ET_SG")]
	internal double ThEvapTempSg
	{
		get
		{
			return thEvapTempSg;
		}
		set
		{
			thEvapTempSg = value;
		}
	}

	[DataMember(Name = "TH_EH_SG")]
	internal double ThEvapEnthalpySg
	{
		get
		{
			return thEvapEnthalpySg;
		}
		set
		{
			thEvapEnthalpySg = value;
		}
	}

	[DataMember(Name = "TH_ED_SG")]
	internal double ThEvapDensitySg
	{
		get
		{
			return thEvapDensitySg;
		}
		set
		{
			thEvapDensitySg = value;
		}
	}

	[DataMember(Name = "TH_ET_DW")]
	internal double ThEvapTempDown
	{
		get
		{
			return thEvapTempDown;
		}
		set
		{
			thEvapTempDown = value;
		}
	}

	[DataMember(Name = "TH_EH_DW")]
	internal double ThEvapEnthalpyDown
	{
		get
		{
			return thEvapEnthalpyDown;
		}
		set
		{
			thEvapEnthalpyDown = value;
		}
	}

	[DataMember(Name = "TH_ED_DW")]
	internal double ThEvapDensityDown
	{
		get
		{
			return thEvapDensityDown;
		}
		set
		{
			thEvapDensityDown = value;
		}
	}

	[DataMember(Name = "TH_EP_LQ")]
	internal double ThEvapPressureLiquid
	{
		get
		{
			return thEvapPressureLiquid;
		}
		set
		{
			thEvapPressureLiquid = value;
		}
	}

	[DataMember(Name = "TH_EH_LQ")]
	internal double ThEvapEnthalpyLiquid
	{
		get
		{
			return thEvapEnthalpyLiquid;
		}
		set
		{
			thEvapEnthalpyLiquid = value;
		}
	}

	[DataMember(Name = "TH_ED_LQ")]
	internal double ThEvapDensityLiquid
	{
		get
		{
			return thEvapDensityLiquid;
		}
		set
		{
			thEvapDensityLiquid = value;
		}
	}

	[DataMember(Name = "TH_ET_LQ")]
	internal double ThEvapTempLiquid
	{
		get
		{
			return thEvapTempLiquid;
		}
		set
		{
			thEvapTempLiquid = value;
		}
	}

	[DataMember(Name = "TH_SUP_HTG")]
	internal double ThSuperheatHtg
	{
		get
		{
			return thSuperheatHtg;
		}
		set
		{
			thSuperheatHtg = value;
		}
	}

	/// <summary>
	/// Both values are stored separately, and nothing here compares the required value with the
	/// accepted one.
	/// </summary>
	[DataMember(Name = "TH_RPD_RQ")]
	internal double ThRpdRequired
	{
		get
		{
			return thRpdRequired;
		}
		set
		{
			thRpdRequired = value;
		}
	}

	[DataMember(Name = "TH_RPD_OK")]
	internal double ThRpdOk
	{
		get
		{
			return thRpdOk;
		}
		set
		{
			thRpdOk = value;
		}
	}

	/// <summary>
	/// Option codes are plain ints with no range check, so any int value round-trips unchanged.
	/// </summary>
	[DataMember(Name = "OP_62")]
	internal int OptionCode62
	{
		get
		{
			return optionCode62;
		}
		set
		{
			optionCode62 = value;
		}
	}

	[DataMember(Name = "OP_65")]
	internal int OptionCode65
	{
		get
		{
			return optionCode65;
		}
		set
		{
			optionCode65 = value;
		}
	}

	[DataMember(Name = "OP_66")]
	internal int OptionCode66
	{
		get
		{
			return optionCode66;
		}
		set
		{
			optionCode66 = value;
		}
	}

	[DataMember(Name = "OP_67")]
	internal int OptionCode67
	{
		get
		{
			return optionCode67;
		}
		set
		{
			optionCode67 = value;
		}
	}

	/// <summary>
	/// As with the other unnamed members, this key matches the property name character for
	/// character.
	/// </summary>
	[DataMember]
	internal double DM_DIA_CAP
	{
		get
		{
			return dmDiaCap;
		}
		set
		{
			dmDiaCap = value;
		}
	}

	[DataMember(Name = "OP_NIT_DRY")]
	internal int OptionNitDry
	{
		get
		{
			return optionNitDry;
		}
		set
		{
			optionNitDry = value;
		}
	}

	[DataMember(Name = "OP_64")]
	internal int OptionCode64
	{
		get
		{
			return optionCode64;
		}
		set
		{
			optionCode64 = value;
		}
	}

	/// <summary>
	/// The setter passes the incoming value to the XML_T_SUDD_CIRCUITO constructor and stores the
	/// new object, so the getter returns that new instance, not the reference that was assigned.
	/// </summary>
	[DataMember]
	internal XML_T_SUDD_CIRCUITO SUDDCIRC_COLL
	{
		get
		{
			return circuitSplitter;
		}
		set
		{
			circuitSplitter = new XML_T_SUDD_CIRCUITO(value);
		}
	}

	/// <summary>
	/// Each setter makes its own object, so assigning one instance to both SUDDCIRC_COLL and
	/// SUDDCIRC_DISTR still leaves two distinct stored objects.
	/// </summary>
	[DataMember]
	internal XML_T_SUDD_CIRCUITO SUDDCIRC_DISTR
	{
		get
		{
			return circuitSplitterSecondary;
		}
		set
		{
			circuitSplitterSecondary = new XML_T_SUDD_CIRCUITO(value);
		}
	}

	/// <summary>
	/// The backing field's name does not matter for serialization, because only the property
	/// carries the DataMember and its Name fixes the key.
	/// </summary>
	[DataMember(Name = "OP_TUB_SUR")]
	internal string OptionTubeSurface
	{
		get
		{
			return tubeLabel;
		}
		set
		{
			tubeLabel = value;
		}
	}

	/// <summary>
	/// These four doubles are independent; the setters apply no relation among them.
	/// </summary>
	[DataMember(Name = "DM_PG_CIK")]
	internal double DmPgCik
	{
		get
		{
			return dmPgCik;
		}
		set
		{
			dmPgCik = value;
		}
	}

	[DataMember(Name = "DM_PG_CSK")]
	internal double DmPgCsk
	{
		get
		{
			return dmPgCsk;
		}
		set
		{
			dmPgCsk = value;
		}
	}

	[DataMember(Name = "DM_PGLU_SAK")]
	internal double DmPgluSak
	{
		get
		{
			return dmPgluSak;
		}
		set
		{
			dmPgluSak = value;
		}
	}

	[DataMember(Name = "DM_PGLU_SPK")]
	internal double DmPgluSpk
	{
		get
		{
			return dmPgluSpk;
		}
		set
		{
			dmPgluSpk = value;
		}
	}

	/// <summary>
	/// Stored separately from ThStartSuctionSg; changing one has no effect on the other.
	/// </summary>
	[DataMember(Name = "TH_ST_HG")]
	internal double ThStartSuctionHg
	{
		get
		{
			return thStartSuctionHg;
		}
		set
		{
			thStartSuctionHg = value;
		}
	}

	[DataMember]
	internal double TH_DESUP_HTG
	{
		get
		{
			return thDesupHtg;
		}
		set
		{
			thDesupHtg = value;
		}
	}

	/// <summary>
	/// In the THP group some keys come from a Name and others from the property name, so check the
	/// attribute before renaming any of them.
	/// </summary>
	[DataMember(Name = "THP_AIR_SPD")]
	internal double ThpAirSpeed
	{
		get
		{
			return thpAirSpeed;
		}
		set
		{
			thpAirSpeed = value;
		}
	}

	[DataMember]
	internal double THP_COND_T
	{
		get
		{
			return thpCondT;
		}
		set
		{
			thpCondT = value;
		}
	}

	[DataMember(Name = "THP_EAT_DB")]
	internal double ThpEvapAirTempDb
	{
		get
		{
			return thpEvapAirTempDb;
		}
		set
		{
			thpEvapAirTempDb = value;
		}
	}

	[DataMember(Name = "THP_EAT_WB")]
	internal double ThpEvapAirTempWb
	{
		get
		{
			return thpEvapAirTempWb;
		}
		set
		{
			thpEvapAirTempWb = value;
		}
	}

	[DataMember(Name = "THP_EAU_REL")]
	internal double ThpEvapAirUnitRel
	{
		get
		{
			return thpEvapAirUnitRel;
		}
		set
		{
			thpEvapAirUnitRel = value;
		}
	}

	/// <summary>
	/// Unnamed, so the key is the upper-case property name and the backing field's spelling plays
	/// no part.
	/// </summary>
	[DataMember]
	internal double THP_EAU_ABS
	{
		get
		{
			return thpEauAbs;
		}
		set
		{
			thpEauAbs = value;
		}
	}

	[DataMember(Name = "THP_MAS_A_FL")]
	internal double ThpMassAirFlow
	{
		get
		{
			return thpMassAirFlow;
		}
		set
		{
			thpMassAirFlow = value;
		}
	}

	[DataMember]
	internal double THP_SUBCOOL
	{
		get
		{
			return thpSubcool;
		}
		set
		{
			thpSubcool = value;
		}
	}

	[DataMember(Name = "THP_VOL_A_FL")]
	internal double ThpVolumeAirFlow
	{
		get
		{
			return thpVolumeAirFlow;
		}
		set
		{
			thpVolumeAirFlow = value;
		}
	}

	[DataMember]
	internal double TH_CD_T_MID
	{
		get
		{
			return thCdTMid;
		}
		set
		{
			thCdTMid = value;
		}
	}

	/// <summary>
	/// These seven use one-letter keys A to G; the C# names can change freely, but the keys must
	/// stay the same to match stored data.
	/// </summary>
	[DataMember(Name = "A")]
	internal double ValueA
	{
		get
		{
			return valueA;
		}
		set
		{
			valueA = value;
		}
	}

	[DataMember(Name = "B")]
	internal double ValueB
	{
		get
		{
			return valueB;
		}
		set
		{
			valueB = value;
		}
	}

	[DataMember(Name = "C")]
	internal double ValueC
	{
		get
		{
			return valueC;
		}
		set
		{
			valueC = value;
		}
	}

	[DataMember(Name = "D")]
	internal double ValueD
	{
		get
		{
			return valueD;
		}
		set
		{
			valueD = value;
		}
	}

	[DataMember(Name = "E")]
	internal double ValueE
	{
		get
		{
			return valueE;
		}
		set
		{
			valueE = value;
		}
	}

	[DataMember(Name = "F")]
	internal double ValueF
	{
		get
		{
			return valueF;
		}
		set
		{
			valueF = value;
		}
	}

	[DataMember(Name = "G")]
	internal double ValueG
	{
		get
		{
			return valueG;
		}
		set
		{
			valueG = value;
		}
	}

	/// <summary>
	/// The keys C1 to C4 are separate from the one-letter key C above, so each of those five values
	/// serializes on its own.
	/// </summary>
	[DataMember(Name = "C1")]
	internal double ConstantC1
	{
		get
		{
			return constantC1;
		}
		set
		{
			constantC1 = value;
		}
	}

	[DataMember(Name = "C2")]
	internal double ConstantC2
	{
		get
		{
			return constantC2;
		}
		set
		{
			constantC2 = value;
		}
	}

	[DataMember(Name = "C3")]
	internal double ConstantC3
	{
		get
		{
			return constantC3;
		}
		set
		{
			constantC3 = value;
		}
	}

	[DataMember(Name = "C4")]
	internal double ConstantC4
	{
		get
		{
			return constantC4;
		}
		set
		{
			constantC4 = value;
		}
	}

	/// <summary>
	/// As with the splitter properties, the setter stores a freshly constructed XML_T_DISTRIBUZIONE
	/// built from the assigned value, so later changes to the object that was passed in are not
	/// seen through this getter.
	/// </summary>
	[DataMember]
	internal XML_T_DISTRIBUZIONE DISTR_DM_D_AT_DIST_1
	{
		get
		{
			return distributionUnit;
		}
		set
		{
			distributionUnit = new XML_T_DISTRIBUZIONE(value);
		}
	}

	/// <summary>
	/// A separate object from DISTR_DM_D_AT_DIST_1, even when both setters receive the same
	/// instance.
	/// </summary>
	[DataMember]
	internal XML_T_DISTRIBUZIONE DISTR_DM_D_AT_DIST_2
	{
		get
		{
			return distributionUnitSecondary;
		}
		set
		{
			distributionUnitSecondary = new XML_T_DISTRIBUZIONE(value);
		}
	}

	/// <summary>
	/// DxMin and DxMax are stored independently, and neither setter compares them, so any order
	/// between the two is left to callers.
	/// </summary>
	[DataMember(Name = "DX_MN")]
	internal double DxMin
	{
		get
		{
			return dxMin;
		}
		set
		{
			dxMin = value;
		}
	}

	[DataMember(Name = "DX_MX")]
	internal double DxMax
	{
		get
		{
			return dxMax;
		}
		set
		{
			dxMax = value;
		}
	}

	/// <summary>
	/// The four DX values have no order or spacing enforced here.
	/// </summary>
	[DataMember(Name = "DX1")]
	internal double DxStep1
	{
		get
		{
			return dxStep1;
		}
		set
		{
			dxStep1 = value;
		}
	}

	[DataMember(Name = "DX2")]
	internal double DxStep2
	{
		get
		{
			return dxStep2;
		}
		set
		{
			dxStep2 = value;
		}
	}

	[DataMember(Name = "DX3")]
	internal double DxStep3
	{
		get
		{
			return dxStep3;
		}
		set
		{
			dxStep3 = value;
		}
	}

	[DataMember(Name = "DX4")]
	internal double DxStep4
	{
		get
		{
			return dxStep4;
		}
		set
		{
			dxStep4 = value;
		}
	}

	/// <summary>
	/// FRAZ1 and FRAZ2 are independent; no sum or range is imposed on them.
	/// </summary>
	[DataMember]
	internal double FRAZ1
	{
		get
		{
			return fraz1;
		}
		set
		{
			fraz1 = value;
		}
	}

	[DataMember]
	internal double FRAZ2
	{
		get
		{
			return fraz2;
		}
		set
		{
			fraz2 = value;
		}
	}

	/// <summary>
	/// Unnamed keys again, so renaming any of these properties changes what the serializer looks
	/// for.
	/// </summary>
	[DataMember]
	internal double DM_IAX_COL2
	{
		get
		{
			return dmIaxCol2;
		}
		set
		{
			dmIaxCol2 = value;
		}
	}

	[DataMember]
	internal double DM_IAX_COL3
	{
		get
		{
			return dmIaxCol3;
		}
		set
		{
			dmIaxCol3 = value;
		}
	}

	[DataMember]
	internal double DM_IAX_COL4
	{
		get
		{
			return dmIaxCol4;
		}
		set
		{
			dmIaxCol4 = value;
		}
	}

	/// <summary>
	/// The ZL and ZR pairs under C1 and DI suffixes are four unrelated fields as far as this code
	/// goes.
	/// </summary>
	[DataMember(Name = "DM_ZL_AX_C1")]
	internal double DmZlAxC1
	{
		get
		{
			return dmZlAxC1;
		}
		set
		{
			dmZlAxC1 = value;
		}
	}

	[DataMember(Name = "DM_ZR_AX_C1")]
	internal double DmZrAxC1
	{
		get
		{
			return dmZrAxC1;
		}
		set
		{
			dmZrAxC1 = value;
		}
	}

	[DataMember(Name = "DM_ZR_AX_DI")]
	internal double DmZrAxDi
	{
		get
		{
			return dmZrAxDi;
		}
		set
		{
			dmZrAxDi = value;
		}
	}

	[DataMember(Name = "DM_ZL_AX_DI")]
	internal double DmZlAxDi
	{
		get
		{
			return dmZlAxDi;
		}
		set
		{
			dmZlAxDi = value;
		}
	}

	/// <summary>
	/// From here the unnamed members (DESURR, TCOND_*, SOTT_*, TITI and the rest) use their
	/// property names as keys.
	/// </summary>
	[DataMember]
	internal double DESURR
	{
		get
		{
			return desurr;
		}
		set
		{
			desurr = value;
		}
	}

	[DataMember]
	internal double TCOND_EVA
	{
		get
		{
			return tcondEva;
		}
		set
		{
			tcondEva = value;
		}
	}

	[DataMember]
	internal double TCOND_KON
	{
		get
		{
			return tcondKon;
		}
		set
		{
			tcondKon = value;
		}
	}

	[DataMember]
	internal double SOTT_EVA
	{
		get
		{
			return sottEva;
		}
		set
		{
			sottEva = value;
		}
	}

	[DataMember]
	internal double SOTT_KON
	{
		get
		{
			return sottKon;
		}
		set
		{
			sottKon = value;
		}
	}

	[DataMember]
	internal double TITI
	{
		get
		{
			return titi;
		}
		set
		{
			titi = value;
		}
	}

	[DataMember]
	internal double PSAT_KON
	{
		get
		{
			return psatKon;
		}
		set
		{
			psatKon = value;
		}
	}

	[DataMember]
	internal double RESA_KON
	{
		get
		{
			return resaKon;
		}
		set
		{
			resaKon = value;
		}
	}

	[DataMember]
	internal double SURR
	{
		get
		{
			return surr;
		}
		set
		{
			surr = value;
		}
	}

	/// <summary>
	/// Named key; the property name can change without affecting stored data.
	/// </summary>
	[DataMember(Name = "RMF_TOT")]
	internal double RmfTotal
	{
		get
		{
			return rmfTotal;
		}
		set
		{
			rmfTotal = value;
		}
	}

	[DataMember]
	internal double PORTGLO_KON
	{
		get
		{
			return portgloKon;
		}
		set
		{
			portgloKon = value;
		}
	}

	[DataMember]
	internal double THP_LAT_DB
	{
		get
		{
			return thpLatDb;
		}
		set
		{
			thpLatDb = value;
		}
	}

	[DataMember(Name = "THP_LAU_REL")]
	internal double ThpLatentUnitRel
	{
		get
		{
			return thpLatentUnitRel;
		}
		set
		{
			thpLatentUnitRel = value;
		}
	}

	[DataMember(Name = "TH_APD_KON")]
	internal double ThApdKon
	{
		get
		{
			return thApdKon;
		}
		set
		{
			thApdKon = value;
		}
	}

	[DataMember]
	internal double THP_REF_AP
	{
		get
		{
			return thpRefAp;
		}
		set
		{
			thpRefAp = value;
		}
	}

	[DataMember]
	internal double THP_REF_AD_DEN
	{
		get
		{
			return thpRefAdDen;
		}
		set
		{
			thpRefAdDen = value;
		}
	}

	[DataMember]
	internal double TEVA_KON
	{
		get
		{
			return tevaKon;
		}
		set
		{
			tevaKon = value;
		}
	}

	/// <summary>
	/// ThDpfSh and ThDpfEv are held separately with no link between them.
	/// </summary>
	[DataMember(Name = "TH_DPF_SH")]
	internal double ThDpfSh
	{
		get
		{
			return thDpfSh;
		}
		set
		{
			thDpfSh = value;
		}
	}

	[DataMember(Name = "TH_DPF_EV")]
	internal double ThDpfEv
	{
		get
		{
			return thDpfEv;
		}
		set
		{
			thDpfEv = value;
		}
	}

	/// <summary>
	/// Stored as given; no total is computed from other members.
	/// </summary>
	[DataMember(Name = "TH_WPD_TOT_KON")]
	internal double ThWpdTotKon
	{
		get
		{
			return thWpdTotKon;
		}
		set
		{
			thWpdTotKon = value;
		}
	}

	[DataMember(Name = "XI_KON")]
	internal double XiKon
	{
		get
		{
			return xiKon;
		}
		set
		{
			xiKon = value;
		}
	}

	[DataMember]
	internal double TCUSC_KON
	{
		get
		{
			return tcuscKon;
		}
		set
		{
			tcuscKon = value;
		}
	}

	[DataMember]
	internal double TCUSC_EVA
	{
		get
		{
			return tcuscEva;
		}
		set
		{
			tcuscEva = value;
		}
	}

	/// <summary>
	/// A string that may be null or empty, stored without any change.
	/// </summary>
	[DataMember(Name = "CAT_PED")]
	internal string CatalogPed
	{
		get
		{
			return catalogPed;
		}
		set
		{
			catalogPed = value;
		}
	}

	/// <summary>
	/// Like the other option codes, any int is accepted and kept as set.
	/// </summary>
	[DataMember(Name = "OP_52")]
	internal int OptionCode52
	{
		get
		{
			return optionCode52;
		}
		set
		{
			optionCode52 = value;
		}
	}

	[DataMember(Name = "OP_53")]
	internal int OptionCode53
	{
		get
		{
			return optionCode53;
		}
		set
		{
			optionCode53 = value;
		}
	}

	[DataMember(Name = "OP_55")]
	internal int OptionCode55
	{
		get
		{
			return optionCode55;
		}
		set
		{
			optionCode55 = value;
		}
	}

	/// <summary>
	/// NU_COL1 to NU_COL4 are ints kept as assigned; no count or sign check is made.
	/// </summary>
	[DataMember]
	internal int NU_COL1
	{
		get
		{
			return nuCol1;
		}
		set
		{
			nuCol1 = value;
		}
	}

	[DataMember]
	internal int NU_COL2
	{
		get
		{
			return nuCol2;
		}
		set
		{
			nuCol2 = value;
		}
	}

	[DataMember]
	internal int NU_COL3
	{
		get
		{
			return nuCol3;
		}
		set
		{
			nuCol3 = value;
		}
	}

	[DataMember]
	internal int NU_COL4
	{
		get
		{
			return nuCol4;
		}
		set
		{
			nuCol4 = value;
		}
	}

	/// <summary>
	/// The property name NvOne and the key NV1 differ, so a search for the key must look at the
	/// attribute's Name.
	/// </summary>
	[DataMember(Name = "NV1")]
	internal int NvOne
	{
		get
		{
			return nvOne;
		}
		set
		{
			nvOne = value;
		}
	}
}
