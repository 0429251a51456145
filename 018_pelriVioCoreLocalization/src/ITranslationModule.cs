namespace pelriVio.Core.Localization;

/// <summary>
/// Translator component for a .NET assembly module.
/// </summary>
public interface ITranslationModule
{
    /// <summary>
    /// Scans a specified file for translationa and other localized data.
    /// </summary>
    /// <param name="filePath">The full path to the file to scan.</param>
    /// <returns>The count of scanned records.</returns>
    int ScanWordbookFiles(string filePath);

    /// <summary>
    /// Scans the specified directory for translation and other localized data.
    /// </summary>
    /// <param name="directoryPath">The full path to the directory to scan.</param>
    /// <returns>The count of scanned records.</returns>
    int ScanDirectory(string directoryPath);

    /// <summary>
    /// Scans the specified directory for translation and
    /// other locale data files matching the specified file mask.
    /// </summary>
    /// <param name="directoryPath">The directory to search.</param>
    /// <param name="fileMask">A file mask pattern.</param>
    /// <returns>The count of scanned records.</returns>
    int ScanDirectory(string directoryPath, string? fileMask);

    /// <summary>
    /// Translates a string.
    /// </summary>
    /// <param name="text">The text to translate.</param>
    /// <returns>The translated text.</returns>
    /// <exception cref="FileNotFoundException">If there are no scanned files.</exception>
    string Translate(string text);
}
