using System;
using System.Runtime.Serialization;

namespace welveVia
{
    /// <summary>
    /// classe delle variabili di calcolo
    /// </summary>
    internal partial class Variables
    {
        /// <summary>
        /// numero spire interno.
        /// </summary>
        [DataMember(Name = "NU_SP_INT")]internal Double NuSpInterval { get; set; }

        /// <summary>
        /// numero spire di verniciatura.
        /// </summary>
        [DataMember(Name = "NU_AV")]internal Double NuAverage { get; set; }

        /// <summary>
        /// numero di spire trasm
        /// </summary>
        [DataMember(Name = "NU_HD_COV_PLT")]internal Double NuHdCovPlate { get; set; }

        /// <summary>
        /// numero di spire di coperta.
        /// </summary>
        [DataMember(Name = "NU_RB_COV_PLT")]internal Double NuRbCovPlate { get; set; }

        /// <summary>
        /// Spessore lamiera giri laterali
        /// </summary>
        [DataMember(Name = "L2")]internal Double LengthL2 { get; set; }

        /// <summary>
        /// Larghezza lamiera giri di cassa
        /// </summary>
        [DataMember]internal Double TH_W_COND { get; set; }

        /// <summary>
        /// numero di quadranti.
        /// </summary>
        [DataMember(Name = "NT")]internal Double TurnsNt { get; set; }

        /// <summary>
        /// numero di raddrizzate
        /// </summary>
        [DataMember(Name = "NR")]internal Double NumberR { get; set; }

        /// <summary>
        /// Numero pacchi a spire per giro
        /// </summary>
        [DataMember(Name = "NP")]internal Double NumberP { get; set; }

        /// <summary>
        /// Note di lavorazione
        /// </summary>
        [DataMember]internal string NOTE { get; set; }

        /// <summary>
        /// True/False -> Var1 NON funziona / True/False -> Var1 funziona.
        /// </summary>
        [DataMember]internal bool CALCOLO_VERIFICA { get; set; }

        /// <summary>
        /// True/False -> Tipo pacco destinato a testa fissa o riavvolta.
        /// </summary>
        [DataMember(Name = "NO_TH_FPD_RQ")]internal bool NoThFpdRequired { get; set; }

        /// <summary>
        ///Numero di condutture
        /// </summary>
        [DataMember(Name = "NC")]internal int CoilCount { get; set; }

        /// <summary>
        ///Numero di operazioni succesive.
        /// </summary>
        [DataMember(Name = "OP_02")]internal int OperationOption02 { get; set; }

        /// <summary>
        /// Mandrini per riporto componenti
        /// </summary>
        [DataMember(Name = "OP_03")]internal int OperationOption03 { get; set; }

        /// <summary>
        /// Carico bobine su posto fisso
        /// </summary>
        [DataMember(Name = "OP_01")]internal int OperationOption01 { get; set; }

        /// <summary>
        /// Avvolgimento positivo e negativo
        /// </summary>
        [DataMember(Name = "OP_09")]internal int OperationOption09 { get; set; }

        /// <summary>
        /// Trattamento Resina paccoo
        /// </summary>
        [DataMember(Name = "OP_04")]internal int OperationOption04 { get; set; }

        /// <summary>
        /// Piega a compasso
        /// </summary>
        [DataMember(Name = "OP_06")]internal int OperationOption06 { get; set; }

        /// <summary>
        /// Pressatura radiale pacco
        /// </summary>
        [DataMember(Name = "OP_05")]internal int OperationOption05 { get; set; }

        /// <summary>
        /// Avvolgimento staccato + Raddoppio
        /// </summary>
        [DataMember(Name = "OP_08")]internal int OperationOption08 { get; set; }

        /// <summary>
        /// Tipo di metallo per pacchi per giro o lamierato?
        /// </summary>
        [DataMember]internal int MTL_COL_G { get; set; }

        /// <summary>
        /// Coperta Metallo
        /// </summary>
        [DataMember]internal int MTL_COL_M { get; set; }

        /// <summary>
        /// Coperta Plastica
        /// </summary>
        [DataMember]internal int MTL_COL_P { get; set; }

        /// <summary>
        ///Descrizione del tipo di fine filo 
        /// </summary>
        [DataMember(Name = "M_HD_MTL")]internal string HeadMaterial { get; set; }

        /// <summary>
        /// numero di ripassate di avvolgimento.
        /// </summary>
        [DataMember(Name = "NU_AH")]internal Double NuAh { get; set; }

        /// <summary>
        /// Metri di trasp
        /// </summary>
        [DataMember]internal Double METRI_TRASP { get; set; }

        /// <summary>
        /// Categoria Trasp
        /// </summary>
        [DataMember]internal string CAT_TRASP { get; set; }

        /// <summary>
        /// Costante di ricotura delle tensioni
        /// </summary>
        [DataMember]internal Double K_RIC_TRASP { get; set; }

        /// <summary>
        /// Kg peso coil
        /// </summary>
        [DataMember]internal Double KG_COIL { get; set; }

        /// <summary>
        /// Se pacco tipo giri fissaggio con spago?
        /// </summary>
        [DataMember(Name = "OP_14")]internal int OperationOption14 { get; set; }

        /// <summary>
        /// Giri larghezza 1
        /// </summary>
        [DataMember(Name = "GG_LT")]internal Double GgLt { get; set; }

        /// <summary>
        /// Descrizione geometria pacco
        /// </summary>
        [DataMember]internal Geometry GEOMETRIA
        {
            // The getter returns the stored instance itself, so a caller that changes the returned
            // Geometry changes this object's geometry too; only assignment goes through the copy
            // made in the setter.
            get { return geometry; }
            // Every assignment, including the one the data contract serializer makes while
            // reading, wraps the incoming value in a new Geometry built from it, so the stored
            // instance is never the object the caller passed in. Whether a null value is accepted
            // depends on that Geometry constructor, because the setter does not check for null
            // before calling it.
            set {geometry = new Geometry(value); }

        }

        /// <summary>
        /// Descrizione geometria pacco
        /// </summary>
        [DataMember]internal string GEOM { get; set; }

        /// <summary>
        /// Direzione avvolgimento.
        /// </summary>
        [DataMember(Name = "DV1")]internal Double DimensionV1 { get; set; }

        /// <summary>
        /// Direzione avvolgimento
        /// </summary>
        [DataMember(Name = "DV2")]internal Double DimensionV2 { get; set; }

        /// <summary>
        /// Spazio libero interno tra blocco raddrizzato e avvolgimento
        /// </summary>
        [DataMember(Name = "DM_ZR_C2")]internal Double DimensionZrC2 { get; set; }

        /// <summary>
        /// Distanza raddrizzate dalla slab
        /// </summary>
        [DataMember(Name = "DM_ZR_AX_SL")]internal Double DimensionZrAxSlab { get; set; }

        /// <summary>
        /// Larghezza pressatura
        /// </summary>
        [DataMember(Name = "DM_ZL_PR")]internal Double DimensionZlPr { get; set; }

        /// <summary>
        ///Spazio libero tra avvolgimento ed uscita raddizzate
        /// </summary>
        [DataMember(Name = "DM_ZL_UR")]internal Double DimensionZlUr { get; set; }

        /// <summary>
        /// Larghezza giri cassa
        /// </summary>
        [DataMember(Name = "DM_ZL_C1")]internal Double DimensionZlC1 { get; set; }

        /// <summary>
        /// Spazio libero interno tra blocco raddrizzate e avvolgimento (già esiste? )
        /// </summary>
        [DataMember(Name = "DM_ZL_C2")]internal Double DimensionZlC2 { get; set; }

        /// <summary>
        /// Distanza raddrizzate da slab
        /// </summary>
        [DataMember(Name = "DM_ZL_AX_SL")]internal Double DimensionZlAxSlab { get; set; }

        /// <summary>
        /// Sessione errata? 
        /// </summary>
        [DataMember]internal Double DM_Z_IAX_SLAB { get; set; }

        /// <summary>
        /// Calcola geometria con gui?
        /// </summary>
        [DataMember]internal bool GEOM_OPTIM { get; set; }
        /// <summary>
        /// lunghezza della slab.
        /// </summary>
        [DataMember(Name = "DV")]internal string DimensionText { get; set; }

        /// <summary>
        /// lunghezza della slab.
        /// </summary>
        [DataMember]internal Double DM_Z_AX_SLAB { get; set; }

        /// <summary>
        /// Dimensione massima di tappo
        /// </summary>
        [DataMember(Name = "DM_XP_MX")]internal Double DimensionXpMx { get; set; }

        /// <summary>
        /// Dimensione massimaa annegato
        /// </summary>
        [DataMember(Name = "DM_XA_MX")]internal Double DimensionXaMx { get; set; }

        /// <summary>
        /// Spazio per coperta
        /// </summary>
        [DataMember(Name = "DM_XA_COP")]internal Double DimensionXaCop { get; set; }

        /// <summary>
        /// Raggio mandrino collo cigno libero?
        /// </summary>
        [DataMember(Name = "DM_X_SP_M")]internal Double DimensionXSpM { get; set; }

        /// <summary>
        /// Dimensione riavvolgimento massima
        /// </summary>
        [DataMember(Name = "DM_X_RB_MX")]internal Double DimensionXRbMx { get; set; }

        /// <summary>
        /// Dimensione media degli spessori avvolti
        /// </summary>
        [DataMember(Name = "DM_W")]internal Double DimensionW { get; set; }

        /// <summary>
        /// Dimensione asola infertitura
        /// </summary>
        [DataMember(Name = "DM_W0")]internal Double DimensionW0 { get; set; }

        /// <summary>
        /// Dimensione larghezza uscita iniziale asola
        /// </summary>
        [DataMember(Name = "DM_W1")]internal Double DimensionW1 { get; set; }

        /// <summary>
        /// Dimensione larghezza blocco ricevitore
        /// </summary>
        [DataMember(Name = "DM_W2")]internal Double DimensionW2 { get; set; }

        /// <summary>
        /// Quota finale sopra bordo ammortizzatore interno
        /// </summary>
        [DataMember(Name = "DM_QY_TA")]internal Double DimensionQyTa { get; set; }

        /// <summary>
        /// Quota finale sotto bordo ammortizzatore interno
        /// </summary>
        [DataMember(Name = "DM_QY_TB")]internal Double DimensionQyTb { get; set; }

        /// <summary>
        /// Dimensione larghezza giro di cassa superiore da centro
        /// </summary>
        [DataMember(Name = "DM_QY_CS")]internal Double DimensionQyCs { get; set; }
        /// <summary>
        /// Dimensione larghezza centro cassa o inferiore
        /// </summary>
        [DataMember(Name = "DM_QY_CI")]internal Double DimensionQyCi { get; set; }

        /// <summary>
        /// Dimensione distanza rulliera ammortizzatore interno
        /// </summary>
        [DataMember(Name = "DM_QX_QL1")]internal Double DimensionQxQl1 { get; set; }

        /// <summary>
        /// Spazio di lavoro esterno previsto (distanza gru-ammortizzatore?)
        /// </summary>
        [DataMember(Name = "DM_QX_QL2")]internal Double DimensionQxQl2 { get; set; }

        /// <summary>
        /// LArghezza asola interna ammortizzatore
        /// </summary>
        [DataMember]internal Double DM_POS_ASOLE { get; set; }

        /// <summary>
        ///Dimensione raggio esterno piega a compasso
        /// </summary>
        [DataMember(Name = "DM_PGLU_SP")]internal Double DimensionPgluSp { get; set; }

        /// <summary>
        /// Dimensione giro largo totale
        /// </summary>
        [DataMember(Name = "DM_PGLU_SA")]internal Double DimensionPgluSa { get; set; }

        /// <summary>
        /// Dimensione giro largo 1
        /// </summary>
        [DataMember(Name = "DM_PGLU_SA1")]internal Double DimensionPgluSa1 { get; set; }

        /// <summary>
        /// Dimensione giro largo 2
        /// </summary>
        [DataMember(Name = "DM_PGLU_SA2")]internal Double DimensionPgluSa2 { get; set; }

        /// <summary>
        ///Dimensione giro largo 3
        /// </summary>
        [DataMember(Name = "DM_PGLU_SA3")]internal Double DimensionPgluSa3 { get; set; }

        /// <summary>
        /// Larghezza sommatoria tappo cassa in alto
        /// </summary>
        [DataMember(Name = "DM_XP_COP")]internal Double DimensionXpCop { get; set; }

        /// <summary>
        /// Dimensione giro cassa largo arrotondato
        /// </summary>
        [DataMember(Name = "DM_PGCO_SA")]internal Double DimensionPgcoSa { get; set; }

        /// <summary>
        /// Dimensione Giro cassa posteriore raggio esterno
        /// </summary>
        [DataMember(Name = "DM_PGCO_SP")]internal Double DimensionPgcoSp { get; set; }

        /// <summary>
        /// distanza tra mandrino collo cigno  e rulliera di losenge giri di cassa
        /// </summary>
        [DataMember(Name = "DM_PG_SC")]internal Double DimensionPgSc { get; set; }

        /// <summary>
        /// raggio mandrino collo cigno libero
        /// </summary>
        [DataMember(Name = "DM_PAS_SP")]internal Double DimensionPasSp { get; set; }

        /// <summary>
        /// Dimensione lunghezza Spazio Htape
        /// </summary>
        [DataMember(Name = "DM_LG_TU_M1")]internal Double DimensionLgTuM1 { get; set; }

        /// <summary>
        /// Dimensione lunghezza lunghezza Htape
        /// </summary>
        [DataMember(Name = "DM_LG_FL_DU")]internal Double DimensionLgFlDu { get; set; }

        /// <summary>
        /// Dimensione lunghezza esterna setto esterno
        /// </summary>
        [DataMember(Name = "DM_LG_C1")]internal Double DimensionLgC1 { get; set; }

        /// <summary>
        /// Dimensione lunghezza asse cigno-asse ammortizzatore
        /// </summary>
        [DataMember(Name = "DM_LG_C2")]internal Double DimensionLgC2 { get; set; }

        /// <summary>
        /// Offset asola interna avvolgimendo
        /// </summary>
        [DataMember(Name = "DM_IAX_TM")]internal Double DimensionIaxTm { get; set; }

        /// <summary>
        /// Offset ducting ammortizzatore interno
        /// </summary>
        [DataMember]internal Double DM_IAX_DUCT { get; set; }

        /// <summary>
        /// Offset mandrini collo cigno libero
        /// </summary>
        [DataMember]internal Double DM_IAX_COL_MN { get; set; }

        /// <summary>
        /// Differenzza offset mandrino collo cigno
        /// </summary>
        [DataMember]internal Double DM_IAX_COL_ST { get; set; }

        /// <summary>
        /// Offset in angolo di revisione macchina
        /// </summary>
        [DataMember(Name = "DM_IAX_2M")]internal Double DimensionIax2M { get; set; }

        /// <summary>
        /// Dimensione riavvoglitore che rulla su piega a compasso
        /// </summary>
        [DataMember(Name = "DM_DIA_RIV")]internal Double DimensionDiaRiv { get; set; }

        /// <summary>
        /// OFFSET su sector superiore 
        /// </summary>
        [DataMember(Name = "DM_CPGL_SP")]internal Double DimensionCpglSp { get; set; }

        /// <summary>
        /// Variazione ampiezza giro largo
        /// </summary>
        [DataMember(Name = "DM_CPGL_SA")]internal Double DimensionCpglSa { get; set; }

        /// <summary>
        /// Offset in larghezza ammortizzatore interno
        /// </summary>
        [DataMember(Name = "DM_PG_CS")]internal Double DimensionPgCs { get; set; }

        /// <summary>
        /// Serialized under its own property name because no Name is given, so renaming this
        /// property changes the key that is written and read. Readers that match on the old key
        /// would no longer fill it and it would stay at zero.
        /// </summary>
        [DataMember]internal Double DM_IAX_COL { get; set; }

        /// <summary>
        /// Variazione offset giro cassa esterno sopra
        /// </summary>
        [DataMember(Name = "DM_CPGC_SP")]internal Double DimensionCpgcSp { get; set; }

        /// <summary>
        /// variazione ampiezza giro di colsa esterno
        /// </summary>
        [DataMember(Name = "DM_CPGC_SA")]internal Double DimensionCpgcSa { get; set; }

        /// <summary>
        /// Variazione dimensioni giro cassa esterno
        /// </summary>
        [DataMember(Name = "DM_CPG_SA_SP")]internal Double DimensionCpgSaSp { get; set; }

        /// <summary>
        /// Dimensione giro cassa posteriori
        /// </summary>
        [DataMember(Name = "DM_CPG_CI")]internal Double DimensionCpgCi { get; set; }

        /// <summary>
        ///Dimensione Giro cassa superiore
        /// </summary>
        [DataMember(Name = "DM_CPG_CS")]internal Double DimensionCpgCs { get; set; }

        /// <summary>
        /// Hight per riavvolgimento avvolgimendo
        /// </summary>
        [DataMember(Name = "DH1")]internal Double HeightDh1 { get; set; }

        /// <summary>
        /// Hight con scugini
        /// </summary>
        [DataMember(Name = "DH2")]internal Double HeightDh2 { get; set; }

        /// <summary>
        /// Hight annegato
        /// </summary>
        [DataMember(Name = "DH")]internal string HeightText { get; set; }

        /// <summary>
        /// Tipo di calcolo da interpolata.
        /// </summary>
        [DataMember]internal int CALC_TYPE { get; set; }

        /// <summary>
        /// Serialized under its own property name because no Name is given, so renaming this
        /// property changes the contract key. When the key is absent on input the value stays at
        /// the int default of zero.
        /// </summary>
        [DataMember]internal int BATCH { get; set; }

        /// <summary>
        /// Num Avvolgimenti manuali
        /// </summary>
        [DataMember(Name = "NU_MAN")]internal int NuManhole { get; set; }

        /// <summary>
        /// Ripassate di allineameno in ingresso
        /// </summary>
        [DataMember(Name = "NU_RA_ALI_IN")]internal int NuRaAlignInlet { get; set; }

        /// <summary>
        ///  Ripassate di allineamento in uscita? 
        /// </summary>
        [DataMember]internal int NU_RA_ALI_OUT { get; set; }

        /// <summary>
        ///  Offset finale scugini
        /// </summary>
        [DataMember]internal Double OFFSET_OUT4 { get; set; }

        /// <summary>
        /// offset finale avvolgimento
        /// </summary>
        [DataMember]internal Double OFFSET_OUT3 { get; set; }

        /// <summary>
        ///Offset finale giro di cassa
        /// </summary>
        [DataMember]internal Double OFFSET_OUT2 { get; set; }

        /// <summary>
        ///  Offset inizioale giro di cassa
        /// </summary>
        [DataMember]internal Double OFFSET_OUT1 { get; set; }

        /// <summary>
        /// Offset in ingresso piega compasso
        /// </summary>
        [DataMember]internal Double OFFSET_IN1 { get; set; }

        /// <summary>
        /// Offset in uscita piega compasso
        /// </summary>
        [DataMember]internal Double OFFSET_IN2 { get; set; }

        /// <summary>
        /// Offset in uscita scartocciatore
        /// </summary>
        [DataMember]internal Double OFFSET_IN3 { get; set; }

        /// <summary>
        /// Offset finale coperta
        /// </summary>
        [DataMember]internal Double OFFSET_IN4 { get; set; }

        /// <summary>
        /// Numero di mollette di finegiri su riavvolgimento
        /// </summary>
        [DataMember]internal int NUM_NIP_UR { get; set; }

        /// <summary>
        /// Numero di mollette di finegiri su elevatore
        /// </summary>
        [DataMember]internal int NUM_NIP_PmoR { get; set; }

        /// <summary>
        /// Numero di mollette di finegiri su elevatore
        /// </summary>
        [DataMember]internal int NUM_NIP_TmoR { get; set; }

        /// <summary>
        /// Numero di mollette di finegiri su quadrante
        /// </summary>
        [DataMember]internal int NUM_NIP_QmoR { get; set; }

        /// <summary>
        /// Numero di mollette di finegiri su primo riavvolgimento
        /// </summary>
        [DataMember]internal int NUM_NIP_1R { get; set; }

        /// <summary>
        /// Numero di mollette di finegiri su secondo riavvolgimento
        /// </summary>
        [DataMember]internal int NUM_NIP_2R { get; set; }

        /// <summary>
        /// Dimensione furrowing
        /// </summary>
        [DataMember]internal int NUM_NIP_3R { get; set; }

    }
}
