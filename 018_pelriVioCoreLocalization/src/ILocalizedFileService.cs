/*
 * Resolves a path to its localized file path under the given search options.
 */
namespace pelriVio.Core.Localization;

public interface ILocalizedFileService
{
    string GetLocalizedFilePath(string path, FileSearchOptions options);
}
