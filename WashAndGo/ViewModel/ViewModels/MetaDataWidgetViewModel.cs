/*
 * Builds a sorted name/value list of a file's metadata for display and, for image files, a preview
 * bitmap. LoadMetaData resets state, runs GetMetaDataInfo, then raises change notifications for
 * the bound properties in one batch. GetMetaDataInfo merges Windows Shell detail columns from
 * GetExtendedProperties with the public properties of the first frame's BitmapMetadata, then drops
 * empty values and sorts by name. A case-insensitive blacklist filters names from both sources.
 * Errors are logged as warnings and leave a partial or empty list instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using AbCommons.ViewModels;
using AbDefault;
using AbLog.Commons.Interfaces;

namespace WashAndGo.ViewModel.ViewModels
{
    public class MetaDataWidgetViewModel : BaseViewModel
    {
	    private readonly IAbLog _log;
	    private string _metaDataTitle;
	    private string _metaDataFileName;
	    private string _filePath;
	    private bool _isImageFile;

	    /// <summary>
	    /// Null until LoadMetaData runs with a path. Because this is a list rather than a
	    /// dictionary, a name that is both a Shell column and a BitmapMetadata property can appear
	    /// twice.
	    /// </summary>
	    public List<KeyValuePair<string, string>> SortedMetaDataList { get; private set; }

	    public string MetaDataTitle
	    {
		    get => _metaDataTitle;
		    private set => SetProperty(ref _metaDataTitle, value);
	    }

	    public string MetaDataFileName
	    {
		    get => _metaDataFileName;
		    private set => SetProperty(ref _metaDataFileName, value);
	    }

	    public string FilePath
	    {
		    get => _filePath;
		    set => SetProperty(ref _filePath, value);
	    }

	    public bool IsImageFile
	    {
		    get => _isImageFile;
		    private set => SetProperty(ref _isImageFile, value);
	    }

		/// <summary>
		/// Rebuilt on every read, so each change notification for it loads the image from disk
		/// again.
		/// </summary>
		public BitmapImage PreviewImage => GetPreviewImageFromFile();
	    /// <summary>
	    /// True when no path is set or a loaded list is empty. A null list (path set, never loaded)
	    /// gives null == 0, which is false, so the widget does not report empty before loading.
	    /// </summary>
	    public bool IsMetaDataEmpty => string.IsNullOrEmpty(FilePath) || SortedMetaDataList?.Count == 0;

	    public MetaDataWidgetViewModel(IAbLog log, string filePath)
	    {
		    _log = log;
			FilePath = filePath;
	    }

	    public void LoadMetaData()
	    {
			// Resets the previous result first, so an empty path leaves no list, no image flag and
			// no file name behind.
			SortedMetaDataList = null;
			IsImageFile = false;
		    MetaDataFileName = string.Empty;

			if (!string.IsNullOrEmpty(FilePath))
			{
				// Writes the backing field directly; the notification for MetaDataFileName comes
				// from the batch below.
				_metaDataFileName = new FileInfo(FilePath).Name;
				SortedMetaDataList = GetMetaDataInfo();
			}

			// Raised after loading because the file name and the image flag were assigned to
			// backing fields without notification, and PreviewImage and IsMetaDataEmpty are
			// computed from them.
			InvokePropertyChanged(nameof(SortedMetaDataList));
			InvokePropertyChanged(nameof(MetaDataTitle));
			InvokePropertyChanged(nameof(MetaDataFileName));
			InvokePropertyChanged(nameof(IsImageFile));
			InvokePropertyChanged(nameof(PreviewImage));
			InvokePropertyChanged(nameof(IsMetaDataEmpty));
		}

		private List<KeyValuePair<string, string>> GetMetaDataInfo()
		{
			var sortedMetaDataList = new List<KeyValuePair<string, string>>();

			try
			{
				// Set before the title and before the metadata are read, since both the title
				// choice and the bitmap pass depend on it.
				_isImageFile = IsRecognisedImageFile(_filePath);

				MetaDataTitle = _isImageFile ?
					AbstractApplication.Language.GetTranslation("WashAndGo.FindDuplicates.MetaData.TitlePreview") :
					AbstractApplication.Language.GetTranslation("WashAndGo.FindDuplicates.MetaData.Title");

				// Loads extended properties
				var extendedProperties = GetExtendedProperties(_filePath);
				// Shell values go in first and bitmap properties are appended after; the final
				// OrderBy sorts both together.
				sortedMetaDataList.AddRange(extendedProperties);

				if (_isImageFile)
				{
					using Stream imageStreamSource = File.Open(_filePath, FileMode.Open, FileAccess.Read);
					// Only the first frame's metadata is read, so later frames of a multi-frame
					// image add nothing.
					var decoder = BitmapDecoder.Create(imageStreamSource, BitmapCreateOptions.None, BitmapCacheOption.Default);
					if (decoder.Frames[0].Metadata is BitmapMetadata bitmapMetadata)
					{
						// Reads each public property of BitmapMetadata by reflection and uses its
						// name as the key; a getter that throws only skips that one property.
						foreach (var propertyInfo in typeof(BitmapMetadata).GetProperties())
						{
							try
							{
								if (!_propertyBlacklist.Contains(propertyInfo.Name))
								{
									sortedMetaDataList.Add(new KeyValuePair<string, string>(propertyInfo.Name, propertyInfo.GetValue(bitmapMetadata, null)?.ToString()));
								}
							}
							catch (Exception e)
							{
								_log?.Warn($"Suppressed error accessing property '{propertyInfo.Name}' of {_filePath}.", e);
							}
						}
					}

					imageStreamSource.Close();
				}
			}
			catch (Exception e)
			{
				// Whatever was collected before the failure is still filtered, sorted and returned
				// below.
				InvokePropertyChanged(nameof(IsMetaDataEmpty));
				_log?.Warn("Cannot read metadata properties from file.", e);
			}

			// Drops null or empty values and sorts by key with the default string comparer; keys
			// "Title" and "Author" come back as "Author", "Title".
			return sortedMetaDataList.Where(c => !string.IsNullOrEmpty(c.Value)).OrderBy(c => c.Key).ToList();
		}

		/// <summary>
		/// Gets extended properties from a file using the Windows Shell API.
		/// Returns a dictionary where key and value are the name and value of the property.
		/// </summary>
		[STAThread]
		private Dictionary<string, string> GetExtendedProperties(string filePath)
		{
			var extendedPropertiesDictionary = new Dictionary<string, string>();

			try
			{
				var directoryName = Path.GetDirectoryName(filePath);
				var shell = (Shell32.Shell)Activator.CreateInstance(Type.GetTypeFromCLSID(Guid.Parse("13709620-C279-11CE-A49E-444553540000")));
				Shell32.Folder directoryNameShell = shell.NameSpace(directoryName);
				var fileName = Path.GetFileName(filePath);
				Shell32.FolderItem fileObject = directoryNameShell.ParseName(fileName);

				// Starts at -1 because of the pre-increment, so indices 0 through 319 are queried,
				// 320 columns in all.
				int propertyIndex = -1;
				while (++propertyIndex < 320)
				{
					// With a null item GetDetailsOf returns the column header; an empty header
					// marks an unused index and is skipped.
					string header = directoryNameShell.GetDetailsOf(null, propertyIndex);
					if (!string.IsNullOrEmpty(header))
					{
						string value = directoryNameShell.GetDetailsOf(fileObject, propertyIndex);
						// The first index that produces a header wins; later duplicate headers and
						// blacklisted names are ignored.
						if (!extendedPropertiesDictionary.ContainsKey(header) && !_propertyBlacklist.Contains(header))
						{
							extendedPropertiesDictionary.Add(header, value);
						}
					}
				}

				Marshal.ReleaseComObject(shell);
				Marshal.ReleaseComObject(directoryNameShell);
			}
			catch (Exception e)
			{
				InvokePropertyChanged(nameof(IsMetaDataEmpty));
				_log?.Warn("Cannot read extended properties from file.", e);
			}

			return extendedPropertiesDictionary;
		}

		private static bool IsRecognisedImageFile(string fileName)
		{
			var ext = Path.GetExtension(fileName);
			if (string.IsNullOrEmpty(ext))
				return false;

			// Turns ".PNG" into "*.png" so it can match the lowercased, semicolon-separated
			// patterns reported by the GDI+ encoders.
			ext = "*" + ext.ToLowerInvariant();

			var allSupportedExtensions = new List<string>();
			foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
				allSupportedExtensions.AddRange(codec.FilenameExtension.ToLowerInvariant().Split(";".ToCharArray()));

			return allSupportedExtensions.Contains(ext);
		}

		private BitmapImage GetPreviewImageFromFile()
		{
			if (IsImageFile && _filePath != null && File.Exists(_filePath))
			{
				var bitmap = new BitmapImage();
				bitmap.BeginInit();
				// OnLoad reads the whole image into memory at EndInit instead of reading the file
				// later on demand.
				bitmap.CacheOption = BitmapCacheOption.OnLoad;
				bitmap.UriSource = new Uri(_filePath);
				bitmap.EndInit();
				return bitmap;
			}
			return null;
		}

		/// <summary>
		/// This HashSet contains a blacklist for unwanted metadata predicates
		/// that are fetched by using the BitmapMetadata C# class.
		/// </summary>
		private static readonly HashSet<string> _propertyBlacklist = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"CanFreeze",
			"IsFixedSize",
			"IsFrozen",
			"IsReadOnly",
			"IsSealed",
			"Location"
		};
	}
}
