namespace LorsaRa.UI.WPF.Documents
{
  using LorsaRa.Common;
  using LorsaRa.Common.Documents;
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.IO.Packaging;
  using System.Linq;
  using System.Text;
  using System.Windows.Documents.Serialization;
  using System.Windows.Xps.Packaging;

  /// <summary>
  /// Documents specific utility methods.
  /// </summary>
  public static class Helper
  {
    #region Methods - public Static 
    /// <summary>
    /// Builds the filter from <see cref="SerializerDocumentTypes"/>.
    /// It can be used as a filter parameter for a file open/save dialog.
    /// </summary>
    public static string SerializerFilter
    {
      // Entries are joined with "|"; an empty list yields an empty string.
      get
      {
        var stringBuilder = new StringBuilder();
        foreach (var item in SerializerDocumentTypes)
        {
          if (stringBuilder.Length > 0)
          {
            stringBuilder.Append("|");
          }
          stringBuilder.Append(item.Filter);
        }
        return stringBuilder.ToString();
      }
    }

    /// <summary>
    /// Gets a list of the installed <see cref="DocumentType"/> instances for serialization.
    /// </summary>
    public static IList<DocumentType> SerializerDocumentTypes
    {
      // Without a usable serializer provider only XPS is offered. A new provider is created on
      // every call, so the list reflects the serializers installed at that time.
      get
      {
        var result = new List<DocumentType>();
        if (CanUseSerializerProvider)
        {
          var provider = new SerializerProvider();
          foreach (var item in provider.InstalledSerializers)
          {
            if (item.IsLoadable)
            {
              var doc = new DocumentType(item.DisplayName, item.DefaultFileExtension);
              result.Add(doc);
            }
          }
        }
        else
        {
          var doc = new DocumentType("XPS Serializer", ".xps");
          result.Add(doc);
        }
        return result;
      }
    }

    /// <summary>
    /// Gets a <see cref="SerializerWriter"/> instance for the speciefied file path.
    /// </summary>
    /// <param name="filePath"> File path of the document.</param>
    /// <param name="stream">Stream instance to write the document into, e.g. a file stream.</param>
    /// <param name="disposeAfterWriting">A <see cref="IDisposable"/> reference which is not null if additional disposable instances
    /// are requred - the caller must call Dispose after the <see cref="SerializerWriter"/> has been used.</param>
    /// <returns><see cref="SerializerWriter"/> instance or null, if no writer for the speciefied file path has been found.</returns>
    public static SerializerWriter GetSerializerWriter(string filePath, Stream stream, out IDisposable disposeAfterWriting)
    {
      if (filePath == null)
      {
        throw new ArgumentNullException(nameof(filePath));
      }
      if (stream == null)
      {
        throw new ArgumentNullException(nameof(stream));
      }
      SerializerWriter serializerWriter = null;
      disposeAfterWriting = null;
      if (CanUseSerializerProvider)
      {
        var descriptor = GetSerializerDescriptor(filePath);
        if (descriptor != null)
        {
          serializerWriter = new SerializerProvider().CreateSerializerWriter(descriptor, stream);
          disposeAfterWriting = stream;
        }
      }
      else if (filePath.EndsWith(".xps", StringComparison.OrdinalIgnoreCase))
      {
        // CreateNew is used on an existing stream, so the stream is expected to contain no package
        // yet.
        var package = Package.Open(stream, FileMode.CreateNew, FileAccess.ReadWrite);
        var xpsDoc = new XpsDocument(package, CompressionOption.Normal, filePath);
        serializerWriter = XpsDocument.CreateXpsDocumentWriter(xpsDoc);
        disposeAfterWriting = new DisposeList(xpsDoc, package, stream);
      }
      return serializerWriter;
    }

    /// <summary>
    /// Gets a value whether a <see cref="SerializerWriter"/> instance exists for the speciefied file path.
    /// </summary>
    /// <param name="filePath"> File path of the document.</param>
    /// <returns><c>true</c> if a <see cref="SerializerWriter"/> instance can be created for the file's extension, <c>false</c> otherwise.</returns>
    public static bool SerializerExists(string filePath)
    {
      if (filePath == null)
      {
        throw new ArgumentNullException(nameof(filePath));
      }
      // XPS is always reported as supported, even when only the provider path is used for writing.
      return filePath.EndsWith(".xps", StringComparison.OrdinalIgnoreCase) || (GetSerializerDescriptor(filePath) != null);
    }

    /// <summary>
    /// Gets the <see cref="SerializerDescriptor"/> instance for the specified file path or null, if no writer for
    /// the speciefied file path has been found.
    /// </summary>
    /// <param name="filePath"> File path of the document.</param>
    /// <returns><see cref="SerializerDescriptor"/> instance or null, if no writer for the speciefied file path has been found.</returns>
    public static SerializerDescriptor GetSerializerDescriptor(string filePath)
    {
      if (filePath == null)
      {
        throw new ArgumentNullException(nameof(filePath));
      }
      SerializerDescriptor result = null;
      if (CanUseSerializerProvider)
      {
        var provider = new SerializerProvider();
        foreach (var item in provider.InstalledSerializers)
        {
          if (item.IsLoadable)
          {
            // The first loadable serializer whose extension ends the path wins, compared without
            // regard to case.
            if (filePath.EndsWith(item.DefaultFileExtension, StringComparison.OrdinalIgnoreCase))
            {
              result = item;
              break;
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Creates and returns an created <see cref="XpsDocument"/> instance for writing.
    /// WARNING: an existing file will be deleted.
    /// </summary>
    /// <param name="filePath"> File path of the document.</param>
    /// <param name="compressionOption"><see cref="CompressionOption"/> value.</param>
    /// <returns>The <see cref="XpsDocument"/> instance.</returns>
    public static XpsDocument CreateXpsDocument(string filePath, CompressionOption compressionOption)
    {
      // note: XpsDocument(string path, FileAccess fileAccess, CompressionOption compressionOption) and(string path, FileAccess fileAccess) 
      // cause to delete all unknown content from the document ..
      File.Delete(filePath);
      return new XpsDocument(filePath, FileAccess.ReadWrite, compressionOption);
    }

    /// <summary>
    /// Opens and returns an <see cref="XpsDocument"/> instance.
    /// </summary>
    /// <param name="uri"><see cref="Uri"/> instance of the document.</param>
    /// <param name="stream">The file stream was opened for read or write (or read and write) access.</param>
    /// <param name="fileAccess">The file access, <see cref="FileAccess.Read"/> or <see cref="FileAccess.ReadWrite"/>.</param>
    /// <param name="compressionOption"><see cref="CompressionOption"/> value.</param>
    /// <returns>The <see cref="XpsDocument"/> instance.</returns>
    public static XpsDocument OpenXpsDocument(Uri uri, Stream stream, FileAccess fileAccess, CompressionOption compressionOption)
    {
      if (uri == null)
      {
        throw new ArgumentNullException(nameof(uri));
      }
      if (stream == null)
      {
        throw new ArgumentNullException(nameof(stream));
      }
      return new XpsDocument(Package.Open(stream, FileMode.Open, fileAccess), compressionOption, uri.AbsoluteUri);
    }
    #endregion

    #region Fields
    private static bool? _canUseSerializerProvider;
    #endregion

    #region Properties - private Static 
    /// <summary>
    /// Gets a value whether <see cref="SerializerProvider"/> can be used, if not only XPS documents are supported.
    /// </summary>
    private static bool CanUseSerializerProvider
    {
      // The probe result is cached for the process; any exception while creating the provider
      // means only XPS is used from then on.
      get
      {
        if (_canUseSerializerProvider == null)
        {
          try
          {
            new SerializerProvider();
            _canUseSerializerProvider = true;
          }
          catch (Exception)
          {
            _canUseSerializerProvider = false;
          }
        }
        return _canUseSerializerProvider.Value;
      }
    }
    #endregion

    #region private class DisposeList 
    /// <summary>
    /// Disposes its items in list order once; later calls do nothing.
    /// </summary>
    private class DisposeList : IDisposable
    {
      #region Ctor

      public DisposeList(params IDisposable[] list) : this(list as IList<IDisposable>)
      {
      }

      public DisposeList(IList<IDisposable> list)
      {
        _list = list;
      }

      #endregion

      #region Methods - public 
      public void Dispose()
      {
        if (_list == null)
        {
          return;
        }
        foreach (var item in _list)
        {
          item.Dispose();
        }
        _list = null;
      }
      #endregion

      #region Fields
      private IList<IDisposable> _list;
      #endregion
    }
    #endregion
  }
}
