/*
 * Keeps the update-server state for one application: it builds the remote folder address from
 * UpdateServerAddress and the application name, downloads and parses the version list, and records
 * whether the user holds the Alvonor role. ResolveProxy is the entry point for network work. It
 * stores the proxy, refreshes the file provider, starts the version download and runs the role
 * check. ReadServerData then fills AvailableVersions and sets ServerDataState. Temp and backup
 * folders under the application name hold downloaded files and backups. UserName and SerialId
 * persist through the user-settings interface.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LorsaRa.Common;
using LorsaRa.Common.Events;
using LorsaRa.Common.ServerTools;
using LorsaRa.Common.UserSettings;
using LorsaRa.Data;
using LorsaRa.Products;
using Collections = LorsaRa.Common.Collections;

namespace AlvoNor.Core
{
  /// <summary>
  /// Tracks update-server data, the proxy, the stored user name and serial number, and whether the
  /// user holds the Alvonor role. Setting the user name re-checks the role once the proxy is
  /// resolved.
  /// </summary>
  public class DeploymentManager : NotifyPropertyChange, IHaveUserSettings
  {

    /// <summary>
    /// Read by the static role check to obtain a proxy; while it is unset, that check passes a null
    /// proxy.
    /// </summary>
    public static DeploymentManager Instance;

    /// <summary>
    /// Base address of the update server; each application has its folder below it. It is a
    /// setting: the environment variable ALVONOR_UPDATE_SERVER overrides the default (for tries,
    /// e.g. stubs/UpdateServer on this machine). Read when a manager is created.
    /// </summary>
    public static string UpdateServerAddress { get; set; } = Environment.GetEnvironmentVariable("ALVONOR_UPDATE_SERVER") ?? "https://installations.lorsara.cz/";

    #region fields

    private StringBuilder _stringBuilder = new StringBuilder();
    private IFileProvider _fileProvider;
    private ServerDataState _serverDataState;
    private string _serialId;
    private string _userName;
    private string _userEmail;
    private string _remoteDataPath;
    private string _remoteDataDirectoryName;
    private string _applicationName;
    private IList<ApplicationVersion> _availableVersions;
    private Version _availableVentiCADVersion;
    private IWebProxy _proxy;
    private DateTime _availableVentiCADPublicationDate;
    /// <summary>
    /// Set only by ResolveProxy; until then a change of UserName does not start a role check.
    /// </summary>
    private bool _proxyResolved = false;
    /// <summary>
    /// Null means the role is not yet known or a check is still running.
    /// </summary>
    private bool? _userHasAlvonorRole;
    #endregion

    #region constructors

    public DeploymentManager(string applicationName, IFileProvider fileProvider = null)
    {
      _applicationName = applicationName;
      _availableVersions = new List<ApplicationVersion>();
      _remoteDataPath = UpdateServerAddress.TrimEnd('/') + "/" + _applicationName + "/";
      _remoteDataDirectoryName = _applicationName;

      string tempDirectory = TempDirectory;
      if (!Directory.Exists(tempDirectory))
        Directory.CreateDirectory(tempDirectory);

      WebClientIdentifier = string.Format("VentiCAD (version: {0})", VentiCADVersion.ToString());

      string localApplicationDataDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
      localApplicationDataDirectory = Path.Combine(localApplicationDataDirectory, _applicationName);
      // Without an injected provider, the default one maps the local application-data folder for
      // this application to the remote folder.
      if (fileProvider == null)
        _fileProvider = new FileProvider(localApplicationDataDirectory, _remoteDataPath);
      else
        _fileProvider = fileProvider;
    }

    #endregion

    #region properties

    public string WebClientIdentifier { get; }

    public string UserName
    {
      get { return _userName; }
      set { SetValue(nameof(UserName), value != _userName, value, ref _userName); }
    }

    public bool? UserHasAlvonorRole
    {
      get { return _userHasAlvonorRole; }
      set { SetValue(nameof(UserHasAlvonorRole), value != _userHasAlvonorRole, value, ref _userHasAlvonorRole); }
    }

    public string UserEmail
    {
      get { return _userEmail; }
      set { SetValue(nameof(UserEmail), value != _userEmail, value, ref _userEmail); }
    }

    public string SerialId
    {
      get { return _serialId; }
      set { SetValue(nameof(SerialId), _serialId != value, value, ref _serialId, true); }
    }

    public string RemoteDataPath
    {
      get { return _remoteDataPath; }
    }

    public string RemoteDataDirectoryName
    {
      get { return _remoteDataDirectoryName; }
    }

    public string TempDirectory
    {
      get { return Path.Combine(Path.GetTempPath(), _applicationName); }
    }

    public ServerDataState ServerDataState
    {
      get { return _serverDataState; }
      set { SetValue(nameof(ServerDataState), value != _serverDataState, value, ref _serverDataState); }
    }

    public Version VentiCADVersion
    {
      // The installed version that ReadServerData compares with the newest version on the server.
      get { return new Version(2, 4, 5, 0); }
    }

    public Version AvailableVentiCADVersion
    {
      get { return _availableVentiCADVersion; }
    }

    public DateTime AvailableVentiCADPublicationDate
    {
      get { return _availableVentiCADPublicationDate; }
    }

    public string ApplicationName
    {
      get { return _applicationName; }
    }

    public string ApplicationNameWithoutBetaSufix
    {
      get
      {
        // "VentiCAD-Beta" becomes "VentiCAD"; a name with "Beta" elsewhere is returned unchanged.
        if (_applicationName.EndsWith("-Beta"))
          return _applicationName.Substring(0, _applicationName.Length - "-Beta".Length);
        return _applicationName;
      }
    }

    public IWebProxy Proxy
    {
      get { return _proxy; }
    }

    public string BackupDirectory
    {
      get
      {
        string localApplicationDataDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        return Path.Combine(localApplicationDataDirectory, _applicationName, "Backup");
      }
    }

    public IFileProvider FileProvider
    {
      get { return _fileProvider; }
    }

    public IEnumerable<ApplicationVersion> AvailableVersions
    {
      get { return _availableVersions; }
    }

    #endregion

    #region IHaveId implementation

    public string Id
    {
      get { return "DeploymentManager"; }
    }

    #endregion

    #region public methods

    public void PrepareTempDirectory()
    {
      string tempDirectory = TempDirectory;
      if (Directory.Exists(tempDirectory))
      {
        // Only top-level files are deleted, and a file that cannot be deleted is skipped silently;
        // subfolders stay.
        foreach (var filePath in Directory.EnumerateFiles(tempDirectory).ToArray())
          try
          {
            File.Delete(filePath);
          }
          catch
          {
          }
      }
      else
      {
        Directory.CreateDirectory(tempDirectory);
        // The folder is also marked hidden.
        Directory.CreateDirectory(tempDirectory).Attributes |= FileAttributes.Hidden;
      }
    }

    public void ClearTempDirectory()
    {
      string tempDirectory = TempDirectory;
      if (Directory.Exists(tempDirectory))
      {
        // Files are removed one by one before the recursive folder delete; every failure is
        // ignored.
        foreach (var filePath in Directory.EnumerateFiles(tempDirectory).ToArray())
          try
          {
            File.Delete(filePath);
          }
          catch
          {
          }
        try
        {
          Directory.Delete(tempDirectory, true);
        }
        catch
        {
        }
      }
    }

    public WebClientEx CreateWebClient()
    {
      // Proxy stays null until ResolveProxy has run, so earlier clients use no explicit proxy.
      return new WebClientEx()
      {
        Headers = {
          {  HttpRequestHeader.UserAgent, WebClientIdentifier }
        },
        Proxy = Proxy
      };
    }

    public IEnumerable<Collections.IMultiCulture<string>> GetChanges(Version installedVersion, Version availableVersion)
    {
      List<Collections.IMultiCulture<string>> changes = new List<Collections.IMultiCulture<string>>();
      // The range is exclusive below and inclusive above: installed 2.4.5 and available 2.5.0 take
      // the notes of 2.4.6 and 2.5.0 but not 2.4.5. The notes keep the list order, newest first.
      foreach (var version in _availableVersions.Where(v => v.Version > installedVersion && v.Version <= availableVersion))
      {
        foreach (var change in version.Changes)
        {
          // Notes whose current-culture text is empty or a single space are left out.
          if (!string.IsNullOrEmpty(change.Current) && change.Current != " ")
            changes.Add(change);
        }
      }
      return changes;
    }

    public Uri GetVentiCADUpdateFileUri()
    {
      return new Uri(Path.Combine(RemoteDataPath, "Setup.exe"));
    }

    public string GetLocalVentiCADUpdateFilePath()
    {
      return Path.Combine(TempDirectory, "Setup.exe");
    }

    public bool HasWriteAccessToApplicationFiles()
    {
      // Write access is probed by creating a randomly named file in the application folder. Only a
      // failed create returns false; a failed delete still counts as access.
      string path = Path.Combine(ApplicationInfo.Instance.Folder, Path.GetRandomFileName());
      try
      {
        File.Create(path).Close();
      }
      catch
      {
        return false;
      }
      try
      {
        File.Delete(path);
      }
      catch { }
      return true;
    }

    #endregion

    #region IHaveUserSettings implementation

    public void GetUserSettings(List<IUserSettings> userSettings)
    {
      // Only the user name and serial number are persisted; the e-mail is not.
      userSettings.Add(new ValueUserSettings<string>("UserName", UserName));
      userSettings.Add(new ValueUserSettings<string>("SerialId", SerialId));
    }

    public void ProcessUserSettings(IEnumerable<IUserSettings> userSettings)
    {
      // Values are assigned through the properties so that change handling, including the role
      // check, runs.
      UserName = LorsaRa.Common.UserSettings.Helper.GetSettingsValue<string>(userSettings, "UserName");
      SerialId = LorsaRa.Common.UserSettings.Helper.GetSettingsValue<string>(userSettings, "SerialId");
    }

    #endregion

    /// <summary>
    /// The role check runs only after the proxy is stored and the flag set, because both the
    /// download and the check need the proxy.
    /// </summary>
    public async Task ResolveProxy()
    {
      ProxySettings proxySettings = new ProxySettings();
      // The proxy is resolved against a fixed external address, and the result serves all later
      // web clients.
      await proxySettings.ResolveProxyAsync(new Uri("https://www.google.com"));
      _proxy = proxySettings.Proxy;
      _proxyResolved = true;

      await FileProvider.RefreshFileData();
      UpdateServerData();
      CheckAlvonorRole();
    }

    public void PrepareBackupDirectory()
    {
      string localBackupDirectory = BackupDirectory;
      if (!Directory.Exists(localBackupDirectory))
        Directory.CreateDirectory(localBackupDirectory);
    }

    public void ClearBackupDirectory()
    {
      string localBackupDirectory = BackupDirectory;
      if (!Directory.Exists(localBackupDirectory))
        return;

      var filePaths = Directory.EnumerateFiles(localBackupDirectory).ToArray();
      foreach (var filePath in filePaths)
        TryDeleteFile(filePath);
    }

    public bool IsBeta()
    {
      // This matches "Beta" anywhere in the name, whereas ApplicationNameWithoutBetaSufix strips
      // only a trailing "-Beta".
      return _applicationName.Contains("Beta");
    }

    public static void TryDeleteFile(string path)
    {
      try
      {
        File.Delete(path);
      }
      catch (Exception exception)
      {
        // Failures are logged and not rethrown, so callers can go on deleting other files.
        ApplicationLog.Instance.AddException(exception);
      }
    }

    #region protected methods

    protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
    {
      base.DoOnPropertyChanged(propertyName, newValue, oldValue);

      // A user-name change before ResolveProxy is not checked here; ResolveProxy runs its own
      // check with the name current at that time.
      if (propertyName == nameof(UserName))
      {
        if (_proxyResolved)
          CheckAlvonorRole();
      }
    }

    #endregion

    #region private methods

    private void UpdateServerData()
    {
      // Stays Updating until ReadServerData sets the final state.
      ServerDataState = ServerDataState.Updating;

      string localPath = Path.Combine(TempDirectory, "Versions.db");
      Uri remoteUri = new Uri(Path.Combine(RemoteDataPath, "Versions.db"));

      try
      {
        // Any copy left from an earlier download is removed first.
        File.Delete(localPath);
      }
      catch { }

      using (var webClient = CreateWebClient())
      {
        webClient.DownloadFileCompleted += ReadServerData;
        // Completion is handled by ReadServerData, which parses the downloaded file.
        webClient.DownloadFileAsync(remoteUri, localPath, 3, null);
      }

    }

    private void ReadServerData(object sender, AsyncCompletedEventArgs e)
    {
      (sender as WebClientEx).DownloadFileCompleted -= ReadServerData;

      // The list is cleared first, so a failed download or parse leaves AvailableVersions empty.
      _availableVersions.Clear();
      string localFilePath = Path.Combine(TempDirectory, "Versions.db");

      if (!e.Cancelled && e.Error == null)
      {
        using (CompressedXmlDataSource dataSource = new CompressedXmlDataSource())
        {
          dataSource.FileName = localFilePath;
          // The initializer registers deserializers for basic types, the library's types and the
          // multi-culture change lists, so that the reader can build ApplicationVersion objects.
          dataSource.Reader.Initializators.Add((reader) =>
          {
            LorsaRa.Common.Helper.AddXMLBasicTypeDeserializators(reader.Version, reader.Activators, reader.XmlParsers);
            LorsaRa.Common.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);

            LorsaRa.Common.XML.Helper.AddListActivator<Collections.IMultiCulture<string>>(reader.Activators);
            LorsaRa.Common.XML.Helper.AddArrayActivator<Collections.MultiCulture<string>>(reader.Activators);
            LorsaRa.Common.XML.Helper.AddArrayActivator<Collections.IMultiCulture<string>>(reader.Activators);
          });
          try
          {
            // Versions are stored newest first, and a failing query is swallowed, which leaves the
            // list empty and the state Invalid.
            Collections.Helper.Add(_availableVersions, dataSource.Query<ApplicationVersion>().OrderByDescending(v => v.Version));
          }
          catch { }
        }

        var mostRecentAvailableVersion = _availableVersions.FirstOrDefault();
        if (mostRecentAvailableVersion == null)
        {
          ServerDataState = ServerDataState.Invalid;
        }
        else if (mostRecentAvailableVersion.Version > VentiCADVersion)
        {
          _availableVentiCADVersion = mostRecentAvailableVersion.Version;
          _availableVentiCADPublicationDate = mostRecentAvailableVersion.DateOfPublication;
          ServerDataState = ServerDataState.UpdatesAvailable;
        }
        else
        {
          ServerDataState = ServerDataState.Valid;
        }
      }
      else
      {
        ServerDataState = ServerDataState.Invalid;
      }

      try
      {
        // The downloaded file is removed whatever the outcome.
        File.Delete(localFilePath);
      }
      catch { }
    }

    private async void CheckAlvonorRole()
    {
      // Resetting to null first shows observers that a check is pending.
      UserHasAlvonorRole = null;
      bool result = await Task.Run(() => CheckAlvonorRole(ApplicationName, UserName, SerialId));
      UserHasAlvonorRole = result;
    }

    private static async Task<bool> CheckAlvonorRole(string applicationName, string userName, string serialId)
    {
      // An empty user name returns false without asking the server.
      if (string.IsNullOrEmpty(userName))
        return false;
      var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
      // A specific culture is replaced by its parent, e.g. cs-CZ by cs, so only the two-letter
      // language code is sent.
      if (!culture.IsNeutralCulture)
        culture = culture.Parent;
      // The proxy comes from the static Instance, not from the caller, and is null when Instance
      // is unset.
      var result = await LorsaRa.Common.ServerTools.Helper.CheckUserRole(new UserRoleData(userName, new string[] { "Alvonor" }, new string[] { serialId }, applicationName, culture.TwoLetterISOLanguageName), Instance?.Proxy);
      if (Collections.Helper.IsNullOrEmpty(result))
        return false;
      
      // Only the first result decides. A confirmed role, a role expiring soon and available
      // offline data all count as holding the role.
      switch (result[0].Result)
      {
        case RoleVerificationResult.None:
          return false;
        case RoleVerificationResult.RoleConfirmed:
          return true;
        case RoleVerificationResult.RoleExpiresSoon:
          return true;
        case RoleVerificationResult.RoleExpired:
          return false;
        case RoleVerificationResult.OfflineDataAvailable:
          return true;
        default:
          return false;
      }

    }

    #endregion

  }

}
