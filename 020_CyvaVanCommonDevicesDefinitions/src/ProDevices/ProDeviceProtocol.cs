/*
 * Protocol versions with Unknown at zero; the last member sits at six.
 */
namespace CyvaVan.Common.DevicesDefinitions.ProDevices
{
	public enum ProDeviceProtocol
	{
		Unknown,
		VerP00,
		VerP01,
		VerP02,
		VerP03,
		VerP04,
        ICUE_LINK_SP_PRO,
    }
}
