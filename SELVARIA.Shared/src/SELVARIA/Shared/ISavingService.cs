/*
 * Saves raw and unrecognized data and decodes each kind back from its encoded form.
 */
namespace SELVARIA.Shared
{
    public interface ISavingService
    {
        void SaveRaw(string data);

        void SaveUnrecognized(string data);

        string DecodeRaw(string encodedData);

        string DecodeUnrecognized(string encodedData);
    }

}
