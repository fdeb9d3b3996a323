/*
 * Holds one record of thirty-five int, string and double values as a data contract that
 * DataContractSerializer can write to XML and read back. Each private field is exposed through a
 * DataMember property whose getter and setter do no checks, so any value, including null strings
 * or NaN, is stored exactly as given. Both constructors go through Init, which sets every property
 * in one fixed order. The parameterless constructor fills strings with empty text and numbers with
 * zero. The copy constructor reads every property of another instance.
 */
using System.Runtime.Serialization;

namespace welveVia
{
  /// <summary>
  /// With no Name or Namespace given, the contract is named after the class and gets a namespace
  /// built from the CLR namespace. Renaming the class therefore changes the XML it reads and
  /// writes. Only the DataMember properties below are serialized; the backing fields themselves are
  /// not marked.
  /// </summary>
  [DataContract()]
  internal class XML_T_TUBO_SCAMBIO
  {
    /// <summary>
    /// Plain backing stores, declared in the same order as Init's parameters. Renaming a field
    /// leaves the XML unchanged, because the element names come from the properties.
    /// </summary>
    private int id;

    private int idPlant;

    private string pnTubo;

    private string geom;

    private string coilUse;

    private double opPress;

    private double odTubi;

    private double spTubi;

    private double maExId;

    private string opTubSur;

    private double kgMl;

    private string descrizione;

    private int op01;

    private int op09;

    private double coeff;

    private string description;

    private int iMicro;

    private double ng;

    private double xhh;

    private double gam;

    private double bet;

    private double rcon;

    private double rdp;

    private double rincev;

    private double kctCdHg;

    private double kctCdCd;

    private double kctEvSh;

    private double kctEvEv;

    private double kptCdHg;

    private double kptCdCd;

    private double kptEvSh;

    private double kptEvEv;

    private double thTcon;

    private double tdi;

    private double spBase;

    /// <summary>
    /// A DataMember with no Name uses the property name as the element name, here "ID". With no
    /// Order, members are serialized in alphabetical order, so their order in this file has no
    /// effect on the XML. Renaming any property stops older XML from filling it.
    /// </summary>
    [DataMember()]
    internal int ID
    {
      get
      {
        return this.id;
      }
      set
      {
        this.id = value;
      }
    }

    [DataMember()]
    internal int IDPLANT
    {
      get
      {
        return this.idPlant;
      }
      set
      {
        this.idPlant = value;
      }
    }

    [DataMember()]
    internal string PN_TUBO
    {
      get
      {
        return this.pnTubo;
      }
      set
      {
        this.pnTubo = value;
      }
    }

    [DataMember()]
    internal string GEOM
    {
      get
      {
        return this.geom;
      }
      set
      {
        this.geom = value;
      }
    }

    [DataMember()]
    internal string COIL_USE
    {
      get
      {
        return this.coilUse;
      }
      set
      {
        this.coilUse = value;
      }
    }

    [DataMember()]
    internal double OP_PRESS
    {
      get
      {
        return this.opPress;
      }
      set
      {
        this.opPress = value;
      }
    }

    [DataMember()]
    internal double OD_TUBI
    {
      get
      {
        return this.odTubi;
      }
      set
      {
        this.odTubi = value;
      }
    }

    [DataMember()]
    internal double SP_TUBI
    {
      get
      {
        return this.spTubi;
      }
      set
      {
        this.spTubi = value;
      }
    }

    [DataMember()]
    internal double MA_EX_ID
    {
      get
      {
        return this.maExId;
      }
      set
      {
        this.maExId = value;
      }
    }

    [DataMember()]
    internal string OP_TUB_SUR
    {
      get
      {
        return this.opTubSur;
      }
      set
      {
        this.opTubSur = value;
      }
    }

    [DataMember()]
    internal double KG_ML
    {
      get
      {
        return this.kgMl;
      }
      set
      {
        this.kgMl = value;
      }
    }

    /// <summary>
    /// DESCRIZIONE and Description below are two separate members and two separate XML elements.
    /// Setting one never changes the other.
    /// </summary>
    [DataMember()]
    internal string DESCRIZIONE
    {
      get
      {
        return this.descrizione;
      }
      set
      {
        this.descrizione = value;
      }
    }

    [DataMember()]
    internal int OP_01
    {
      get
      {
        return this.op01;
      }
      set
      {
        this.op01 = value;
      }
    }

    [DataMember()]
    internal int OP_09
    {
      get
      {
        return this.op09;
      }
      set
      {
        this.op09 = value;
      }
    }

    [DataMember()]
    internal double COEFF
    {
      get
      {
        return this.coeff;
      }
      set
      {
        this.coeff = value;
      }
    }

    [DataMember()]
    internal string Description
    {
      get
      {
        return this.description;
      }
      set
      {
        this.description = value;
      }
    }

    [DataMember()]
    internal int IMICRO
    {
      get
      {
        return this.iMicro;
      }
      set
      {
        this.iMicro = value;
      }
    }

    [DataMember()]
    internal double NG
    {
      get
      {
        return this.ng;
      }
      set
      {
        this.ng = value;
      }
    }

    [DataMember()]
    internal double XHH
    {
      get
      {
        return this.xhh;
      }
      set
      {
        this.xhh = value;
      }
    }

    [DataMember()]
    internal double GAM
    {
      get
      {
        return this.gam;
      }
      set
      {
        this.gam = value;
      }
    }

    [DataMember()]
    internal double BET
    {
      get
      {
        return this.bet;
      }
      set
      {
        this.bet = value;
      }
    }

    [DataMember()]
    internal double RCON
    {
      get
      {
        return this.rcon;
      }
      set
      {
        this.rcon = value;
      }
    }

    [DataMember()]
    internal double RDP
    {
      get
      {
        return this.rdp;
      }
      set
      {
        this.rdp = value;
      }
    }

    [DataMember()]
    internal double RINCEV
    {
      get
      {
        return this.rincev;
      }
      set
      {
        this.rincev = value;
      }
    }

    /// <summary>
    /// The four KCT_ and four KPT_ properties are doubles that follow one another. Init receives
    /// them as eight consecutive double parameters, so swapping two arguments in a call still
    /// compiles and silently stores values in the wrong members.
    /// </summary>
    [DataMember()]
    internal double KCT_CD_HG
    {
      get
      {
        return this.kctCdHg;
      }
      set
      {
        this.kctCdHg = value;
      }
    }

    [DataMember()]
    internal double KCT_CD_CD
    {
      get
      {
        return this.kctCdCd;
      }
      set
      {
        this.kctCdCd = value;
      }
    }

    [DataMember()]
    internal double KCT_EV_SH
    {
      get
      {
        return this.kctEvSh;
      }
      set
      {
        this.kctEvSh = value;
      }
    }

    [DataMember()]
    internal double KCT_EV_EV
    {
      get
      {
        return this.kctEvEv;
      }
      set
      {
        this.kctEvEv = value;
      }
    }

    [DataMember()]
    internal double KPT_CD_HG
    {
      get
      {
        return this.kptCdHg;
      }
      set
      {
        this.kptCdHg = value;
      }
    }

    [DataMember()]
    internal double KPT_CD_CD
    {
      get
      {
        return this.kptCdCd;
      }
      set
      {
        this.kptCdCd = value;
      }
    }

    [DataMember()]
    internal double KPT_EV_SH
    {
      get
      {
        return this.kptEvSh;
      }
      set
      {
        this.kptEvSh = value;
      }
    }

    [DataMember()]
    internal double KPT_EV_EV
    {
      get
      {
        return this.kptEvEv;
      }
      set
      {
        this.kptEvEv = value;
      }
    }

    [DataMember()]
    internal double TH_TCON
    {
      get
      {
        return this.thTcon;
      }
      set
      {
        this.thTcon = value;
      }
    }

    [DataMember()]
    internal double TDI
    {
      get
      {
        return this.tdi;
      }
      set
      {
        this.tdi = value;
      }
    }

    [DataMember()]
    internal double SP_BASE
    {
      get
      {
        return this.spBase;
      }
      set
      {
        this.spBase = value;
      }
    }

    /// <summary>
    /// Starts strings as "" rather than null and every number as 0. DataContractSerializer does not
    /// run this constructor when it deserializes, so a member missing from the XML stays null or 0
    /// instead.
    /// </summary>
    internal XML_T_TUBO_SCAMBIO()
    {
      this.Init(0, 0, "", "", "", 0d, 0d, 0d, 0d, "", 0d, "", 0, 0, 0d, "", 0, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d);
    }

    /// <summary>
    /// Gives a copy that is independent of the source, because every member is either a value type
    /// or an immutable string. A null source throws NullReferenceException on the first property
    /// read.
    /// </summary>
    internal XML_T_TUBO_SCAMBIO(XML_T_TUBO_SCAMBIO source)
    {
      this.Init(source.ID, source.IDPLANT, source.PN_TUBO, source.GEOM, source.COIL_USE, source.OP_PRESS, source.OD_TUBI, source.SP_TUBI, source.MA_EX_ID, source.OP_TUB_SUR, source.KG_ML, source.DESCRIZIONE, source.OP_01, source.OP_09, source.COEFF, source.Description, source.IMICRO, source.NG, source.XHH, source.GAM, source.BET, source.RCON, source.RDP, source.RINCEV, source.KCT_CD_HG, source.KCT_CD_CD, source.KCT_EV_SH, source.KCT_EV_EV, source.KPT_CD_HG, source.KPT_CD_CD, source.KPT_EV_SH, source.KPT_EV_EV, source.TH_TCON, source.TDI, source.SP_BASE);
    }

    /// <summary>
    /// The thirty-five parameters must stay in the same order as the fields. To add a member, add
    /// its field, its DataMember property, a parameter and an assignment here, and then extend both
    /// constructor calls. Values are assigned through the property setters, so any logic later
    /// added to a setter also runs during construction and copying.
    /// </summary>
    private void Init(int id, int idPlant, string pnTubo, string geom, string coilUse, double opPress, double odTubi, double spTubi, double maExId, string opTubSur, double kgMl, string descrizione, int op01, int op09, double coeff, string description, int iMicro, double ng, double xhh, double gam, double bet, double rcon, double rdp, double rincev, double kctCdHg, double kctCdCd, double kctEvSh, double kctEvEv, double kptCdHg, double kptCdCd, double kptEvSh, double kptEvEv, double thTcon, double tdi, double spBase)
    {
      this.ID = id;
      this.IDPLANT = idPlant;
      this.PN_TUBO = pnTubo;
      this.GEOM = geom;
      this.COIL_USE = coilUse;
      this.OP_PRESS = opPress;
      this.OD_TUBI = odTubi;
      this.SP_TUBI = spTubi;
      this.MA_EX_ID = maExId;
      this.OP_TUB_SUR = opTubSur;
      this.KG_ML = kgMl;
      this.DESCRIZIONE = descrizione;
      this.OP_01 = op01;
      this.OP_09 = op09;
      this.COEFF = coeff;
      // Assigns the second description member; DESCRIZIONE is assigned separately a few lines
      // above, and each keeps its own argument.
      this.Description = description;
      this.IMICRO = iMicro;
      this.NG = ng;
      this.XHH = xhh;
      this.GAM = gam;
      this.BET = bet;
      this.RCON = rcon;
      this.RDP = rdp;
      this.RINCEV = rincev;
      // From here down to TH_TCON the arguments are all doubles with similar names. Keep each one
      // paired with the property of the same name, because the compiler cannot catch a swap.
      this.KCT_CD_HG = kctCdHg;
      this.KCT_CD_CD = kctCdCd;
      this.KCT_EV_SH = kctEvSh;
      this.KCT_EV_EV = kctEvEv;
      this.KPT_CD_HG = kptCdHg;
      this.KPT_CD_CD = kptCdCd;
      this.KPT_EV_SH = kptEvSh;
      this.KPT_EV_EV = kptEvEv;
      this.TH_TCON = thTcon;
      this.TDI = tdi;
      // The last assignment; after it, every property holds the value passed in, and no member
      // keeps a value from before the call.
      this.SP_BASE = spBase;
    }
  }
}
