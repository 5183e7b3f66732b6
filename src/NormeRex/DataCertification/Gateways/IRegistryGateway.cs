/*
 * Declares creating, loading, checking for and removing a PC fingerprint, plus reading a flag on
 * hiding certificate files.
 */
namespace NormeRex.DataCertification.Gateways
{
    public interface IRegistryGateway
    {
        void CreatePcFingerPrint();
        string LoadPcFingerPrint();
        bool IsPcFingerPrintPresent();
        bool LoadHideCertificateFiles();
        void RemovePcFingerPrint();
    }
}
