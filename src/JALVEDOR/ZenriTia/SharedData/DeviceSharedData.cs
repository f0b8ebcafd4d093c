/*
 * Holds a country code fixed at construction, plus a storage key and a constant text for an
 * undetermined country.
 */
namespace JALVEDOR.ZenriTia.SharedData
{
	public class DeviceSharedData
	{
	    public const string SHARED_DATA = "JALVEDOR.SharedData.DeviceSharedData.Data";

        public const string UNABLE_TO_DETERMINE_COUNTRY = "Unable to determine country";

        public DeviceSharedData(string pCountryCode)
		{
            CountryCode = pCountryCode;
		}

        public string CountryCode
        { get; private set; }
    }
}
