/*
 * Runs one coil calculation for a text request and returns the text result. First it cleans the
 * work folder and checks the licence. It then rewrites the request through a fixed chain of string
 * replacements and deserializes it with Newtonsoft.Json into a Variables object. It adjusts a few
 * fields and dispatches on CALC_TYPE to a CoilDesign routine or a local helper, which writes into
 * result. Folder paths come from the ParameterCache singleton, and the lock, data and config files
 * are deleted once the run ends. Any exception is turned into its message and returned like a
 * normal result, after the lock file is removed.
 */
using System;

namespace welveVia
{
    public partial class Calculation
    {
        /// <summary>
        /// The result is one of four things: the licence text from entry 2844, an exception
        /// message, the text a dispatched routine wrote into result, or an empty string when
        /// CALC_TYPE matches no branch. A null RequestData makes the first Replace throw a
        /// NullReferenceException, which the catch turns into its message.
        /// </summary>
        public string StartCalculation(string RequestData)
        {
// The work folder is read once here only to build the lock file path. Later steps read the paths
// from the singleton again at each use.
string workFolder=CoilDesign.ParameterCache.GetInstance().WorkFolder;
string lockFile;char separator=System.IO.Path.DirectorySeparatorChar;
// The lock file path is the work folder, the platform separator and the name from entry 3514. Each
// return inside the try deletes this file if it exists, so the folder is left without it whether
// the run succeeds, stops on the licence or throws.
lockFile=workFolder+separator+CoilDesign.StringTable.GetString(3514);
try{
string result="";
// An invalid licence only records the message in result and does not stop here. The stale-file
// cleanup, the missing-file log and the whole replacement chain still run, and the method returns
// only at the check before deserialization.
myCoilLic.clsLicence licence=new myCoilLic.clsLicence();
if(!licence.Valid)
{result=CoilDesign.StringTable.GetString(2844);
}
// Entry 3533 is used as a search pattern, not a literal name. If the folder does not exist,
// GetFiles throws outside the inner try, and the outer catch returns the message.
string[] staleFiles=System.IO.Directory.GetFiles(CoilDesign.ParameterCache.GetInstance().WorkFolder,CoilDesign.StringTable.GetString(3533));
// The try wraps the whole loop, so the first file that cannot be deleted ends the loop. Files
// after it stay, but the calculation still goes on.
try{
foreach(string staleFile in staleFiles)
{
System.IO.File.Delete(staleFile);
}
}
catch
{}
// A line is recorded for each of the config and data paths that does not exist on disk. Execution
// continues either way.
CoilDesign.MessageLog log=new CoilDesign.MessageLog();
if(!System.IO.File.Exists(CoilDesign.ParameterCache.GetInstance().ConfigFilePath))
{
log.AppendLine(CoilDesign.PropertyResources.config,CoilDesign.ParameterCache.GetInstance().ConfigFilePath);
}
if(!System.IO.File.Exists(CoilDesign.ParameterCache.GetInstance().DataFilePath))
{
log.AppendLine(CoilDesign.PropertyResources.Data,CoilDesign.ParameterCache.GetInstance().DataFilePath);
}ResultsLANBENOR.Reset();
// Each Replace is ordinal and replaces every occurrence. The pairs run strictly in order, so each
// one sees the output of the ones before it. Reordering them can change the final text when one
// pair's replacement contains another pair's search text. A search entry that resolved to an empty
// string would make Replace throw an ArgumentException, which the outer catch returns as the
// result.
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(3544),CoilDesign.StringTable.GetString(3553));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(3562),CoilDesign.StringTable.GetString(3573));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(3584),CoilDesign.StringTable.GetString(3601));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(3620),CoilDesign.StringTable.GetString(3637));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(3656),CoilDesign.StringTable.GetString(3673));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(3692),CoilDesign.StringTable.GetString(3709));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(3728),CoilDesign.StringTable.GetString(3745));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(3774),CoilDesign.StringTable.GetString(3791));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(3820),CoilDesign.StringTable.GetString(3837));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(3862),CoilDesign.StringTable.GetString(3879));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(3904),CoilDesign.StringTable.GetString(3921));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(3944),CoilDesign.StringTable.GetString(3961));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(3984),CoilDesign.StringTable.GetString(4001));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4020),CoilDesign.StringTable.GetString(4037));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4050),CoilDesign.StringTable.GetString(4067));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4080),CoilDesign.StringTable.GetString(4097));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4110),CoilDesign.StringTable.GetString(4127));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4158),CoilDesign.StringTable.GetString(4175));
// The replacement value here comes from entry 1720, outside the range the other pairs draw from.
// The same holds for entries 2902 and 2896 below.
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4200),CoilDesign.StringTable.GetString(1720));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4217),CoilDesign.StringTable.GetString(4234));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4241),CoilDesign.StringTable.GetString(2902));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4258),CoilDesign.StringTable.GetString(2896));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4275),CoilDesign.StringTable.GetString(4292));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4299),CoilDesign.StringTable.GetString(4316));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4323),CoilDesign.StringTable.GetString(4340));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4347),CoilDesign.StringTable.GetString(4364));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4367),CoilDesign.StringTable.GetString(4384));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4395),CoilDesign.StringTable.GetString(4410));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4425),CoilDesign.StringTable.GetString(4440));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4455),CoilDesign.StringTable.GetString(4470));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4483),CoilDesign.StringTable.GetString(4498));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4517),CoilDesign.StringTable.GetString(4532));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4549),CoilDesign.StringTable.GetString(4564));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4579),CoilDesign.StringTable.GetString(4594));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4607),CoilDesign.StringTable.GetString(4622));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4635),CoilDesign.StringTable.GetString(4650));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4665),CoilDesign.StringTable.GetString(4680));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4691),CoilDesign.StringTable.GetString(4706));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4717),CoilDesign.StringTable.GetString(4732));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4745),CoilDesign.StringTable.GetString(4760));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4783),CoilDesign.StringTable.GetString(4798));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4815),CoilDesign.StringTable.GetString(4830));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4847),CoilDesign.StringTable.GetString(4862));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4879),CoilDesign.StringTable.GetString(4894));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4913),CoilDesign.StringTable.GetString(4928));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4947),CoilDesign.StringTable.GetString(4962));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(4981),CoilDesign.StringTable.GetString(4996));
// Replacing with an empty string deletes every occurrence of entry 5013 from the request. Entries
// 5540, 5587, 5708 and 6595 are removed the same way.
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5013),"");
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5028),CoilDesign.StringTable.GetString(5043));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5072),CoilDesign.StringTable.GetString(5087));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5112),CoilDesign.StringTable.GetString(5127));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5150),CoilDesign.StringTable.GetString(5165));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5188),CoilDesign.StringTable.GetString(5203));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5224),CoilDesign.StringTable.GetString(5239));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5260),CoilDesign.StringTable.GetString(5275));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5294),CoilDesign.StringTable.GetString(5309));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5332),CoilDesign.StringTable.GetString(5347));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5368),CoilDesign.StringTable.GetString(5383));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5398),CoilDesign.StringTable.GetString(5413));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5424),CoilDesign.StringTable.GetString(5439));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5462),CoilDesign.StringTable.GetString(5477));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5498),CoilDesign.StringTable.GetString(5513));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5540),"");
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5555),CoilDesign.StringTable.GetString(5570));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5587),"");
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5602),CoilDesign.StringTable.GetString(5617));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5634),CoilDesign.StringTable.GetString(5649));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5668),CoilDesign.StringTable.GetString(5683));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5708),"");
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5723),CoilDesign.StringTable.GetString(5738));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5749),CoilDesign.StringTable.GetString(5764));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5783),CoilDesign.StringTable.GetString(5798));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5821),CoilDesign.StringTable.GetString(5836));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5859),CoilDesign.StringTable.GetString(5874));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5901),CoilDesign.StringTable.GetString(5916));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5937),CoilDesign.StringTable.GetString(5952));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(5971),CoilDesign.StringTable.GetString(5986));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6013),CoilDesign.StringTable.GetString(6028));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6047),CoilDesign.StringTable.GetString(6062));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6087),CoilDesign.StringTable.GetString(6102));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6125),CoilDesign.StringTable.GetString(6140));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6165),CoilDesign.StringTable.GetString(6180));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6193),CoilDesign.StringTable.GetString(6208));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6233),CoilDesign.StringTable.GetString(6248));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6257),CoilDesign.StringTable.GetString(6272));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6293),CoilDesign.StringTable.GetString(6308));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6331),CoilDesign.StringTable.GetString(6346));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6359),CoilDesign.StringTable.GetString(6374));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6395),CoilDesign.StringTable.GetString(6410));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6431),CoilDesign.StringTable.GetString(6446));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6465),CoilDesign.StringTable.GetString(6480));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6499),CoilDesign.StringTable.GetString(6514));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6535),CoilDesign.StringTable.GetString(6550));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6571),CoilDesign.StringTable.GetString(6586));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6595),"");
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6610),CoilDesign.StringTable.GetString(6625));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6642),CoilDesign.StringTable.GetString(6657));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6670),CoilDesign.StringTable.GetString(6685));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6690),CoilDesign.StringTable.GetString(6705));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6732),CoilDesign.StringTable.GetString(6747));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6752),CoilDesign.StringTable.GetString(6767));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6772),CoilDesign.StringTable.GetString(6787));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6792),CoilDesign.StringTable.GetString(6807));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6812),CoilDesign.StringTable.GetString(6827));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6836),CoilDesign.StringTable.GetString(6851));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6856),CoilDesign.StringTable.GetString(6871));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6888),CoilDesign.StringTable.GetString(6903));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6912),CoilDesign.StringTable.GetString(6927));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6944),CoilDesign.StringTable.GetString(6959));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6964),CoilDesign.StringTable.GetString(6979));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(6984),CoilDesign.StringTable.GetString(6999));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(7004),CoilDesign.StringTable.GetString(7019));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(7030),CoilDesign.StringTable.GetString(7045));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(7056),CoilDesign.StringTable.GetString(7071));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(7090),CoilDesign.StringTable.GetString(7105));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(7124),CoilDesign.StringTable.GetString(7139));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(7152),CoilDesign.StringTable.GetString(7167));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(7178),CoilDesign.StringTable.GetString(7191));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(7210),CoilDesign.StringTable.GetString(7223));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(7248),CoilDesign.StringTable.GetString(7261));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(7280),CoilDesign.StringTable.GetString(7293));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(7312),CoilDesign.StringTable.GetString(7325));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(7356),CoilDesign.StringTable.GetString(7369));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(7402),CoilDesign.StringTable.GetString(7415));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(7434),CoilDesign.StringTable.GetString(7447));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(7476),CoilDesign.StringTable.GetString(7489));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(7500),CoilDesign.StringTable.GetString(7525));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(7544),CoilDesign.StringTable.GetString(7569));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(7588),CoilDesign.StringTable.GetString(7613));
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(7632),CoilDesign.StringTable.GetString(7657));
// This is the last rewrite. All of them finish before the licence result is checked and before
// deserialization, so both the early return and the JSON step see text that has already been
// rewritten.
RequestData=RequestData.Replace(CoilDesign.StringTable.GetString(7676),CoilDesign.StringTable.GetString(7679));
// A non-empty result at this point can only come from the licence check. In that case the lock
// file is removed and the licence text is returned without parsing the request.
if(result!="")
{
if(System.IO.File.Exists(lockFile))
{
System.IO.File.Delete(lockFile);
}
return result;
}
// Malformed JSON makes the deserializer throw, and the outer catch returns that exception's
// message. Fields missing from the text keep whatever defaults Variables gives them.
Variables request=Newtonsoft.Json.JsonConvert.DeserializeObject<Variables>(RequestData);
// The request is passed by ref, so ParseMeasureRecord may replace or change it before the checks
// below read its fields.
result=ParseMeasureRecord(RequestData,ref request);
// The value -999999 is a marker that is left untouched. Any other value is divided by 1000, so
// 2500 becomes 2.5 and -1000 becomes -1.
if(request.TH_EAU_ABS!=-999999)
{
request.TH_EAU_ABS=request.TH_EAU_ABS/1000.0;
}
if(System.IO.File.Exists(CoilDesign.ParameterCache.GetInstance().SettingsFile))
{
// Only the first line of the settings file is used, with entry 3503 replaced by entry 7684 before
// it is stored in the cache. An empty file gives an empty array, indexing [0] throws
// IndexOutOfRangeException, and the outer catch returns its message.
CoilDesign.ParameterCache.GetInstance().SettingsValue=System.IO.File.ReadAllLines(CoilDesign.ParameterCache.GetInstance().SettingsFile)[0].Replace(CoilDesign.StringTable.GetString(3503),CoilDesign.StringTable.GetString(7684));
}
// A fresh output object is built for every call, with its unit texts loaded from valueCache.
// TH_TOT_PW is preset to 999999 before any routine runs.
Variables output=new Variables();
output.LoadUnitTexts(valueCache);
output.TH_TOT_PW=999999;
// A new store is created for each call, so nothing from an earlier request carries over into this
// one.
coilStore=new CoilDesign.VariableList();
// Result is cleared here, so the returned text can come only from the branch that runs below.
result="";
// Dispatch covers CALC_TYPE 1, 3, 4, 5, 6, 7 and 8. Any other value, such as 2 or 0, runs no
// routine, and the method returns an empty string after the cleanup.
if(request.CALC_TYPE==1)
{
CoilDesign.CoilCalculator4.RunCalculation(ref coilStore,valueCache,ref request,ref output,"",ref result);
}
else if(request.CALC_TYPE==3)
{
// Types 3 and 6 call the same search and differ only in HEATING. The flag is forced here to false,
// and at type 6 to true, overriding whatever the request carried.
request.HEATING=false;
CoilDesign.CoilCalculator3.SearchCoilDesign(ref coilStore,valueCache,ref request,ref output,"",ref result);
}
else if(request.CALC_TYPE==4)
{
CoilDesign.CoilVerifier.VerifyCoil(ref coilStore,valueCache,ref request,ref output,"",ref result);
}
else if(request.CALC_TYPE==5)
{
CoilDesign.CoilDesigner.CalculateDesign(ref coilStore,valueCache,ref request,ref output,"",ref result);
}
else if(request.CALC_TYPE==6)
{
request.HEATING=true;
CoilDesign.CoilCalculator3.SearchCoilDesign(ref coilStore,valueCache,ref request,ref output,"",ref result);
}
else if(request.CALC_TYPE==7)
{
// Types 7 and 8 use helpers of this class. They receive only the store, the request and result,
// not valueCache or output.
AddPsychrometricState(ref coilStore,ref request,ref result);
}
else if(request.CALC_TYPE==8)
{
CalculateState(ref coilStore,ref request,ref result);
}
// After a successful run the lock file is removed, and then the data and config files. Unless they
// are created again, the next call finds them missing and records both paths in its log.
if(System.IO.File.Exists(lockFile))
{
System.IO.File.Delete(lockFile);
}
if(System.IO.File.Exists(CoilDesign.ParameterCache.GetInstance().DataFilePath))
{
System.IO.File.Delete(CoilDesign.ParameterCache.GetInstance().DataFilePath);
}
if(System.IO.File.Exists(CoilDesign.ParameterCache.GetInstance().ConfigFilePath))
{
System.IO.File.Delete(CoilDesign.ParameterCache.GetInstance().ConfigFilePath);
}
return result;
}
catch(Exception ex)
{
// On failure only the lock file is removed. The data and config files stay in place on this path.
if(System.IO.File.Exists(lockFile))
{
System.IO.File.Delete(lockFile);
}
// The exception message is returned as a plain string. A caller cannot tell it apart by type from
// a result text that a calculation routine wrote.
return ex.Message;
}
}
}
}
