/*
 * A string key-value store whose entries can be set, read with a default, checked for and deleted
 * by key.
 */
namespace DRATEREX.IAP.Base
{
    public interface IEncryptDataClient
    {
        void SetString(string key, string value);
        string GetString(string key, string defaultValue = "");
        bool HasKey(string key);
        void DeleteKey(string key);
    }
}
