/*
 * Loads and saves a DbModel via path or connection string, exposing description and extension.
 */
namespace MotionStudio.OscilloScope.DataBase
{
    public interface IDbAdapter
    {
        string Path { get; set; }
        string Description { get; }
        string Extension { get; }
        string ConnectString { get; set; }
        string LanguagePostfix { get; set; }

        DbModel Load();
        void Save(DbModel db);
    }
}
