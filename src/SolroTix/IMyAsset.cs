/*
 * Contract exposing an asset's name and path as read-only strings.
 */
namespace SolroTix
{
    /// <summary>
    /// プロジェクト内にあるAssetの自動登録に必要
    /// </summary>
    public interface IMyAsset
    {
        string Name { get; }
        string Path { get; }
    }
}
