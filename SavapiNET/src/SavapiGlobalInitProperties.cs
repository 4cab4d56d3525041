using System.IO;

namespace SavapiNET
{
    /// <summary>
    /// Class holds the used initilization parameters in <see cref="Savapi.Initialize(SavapiGlobalInitProperties,ProtectionCloud,OnAccessScan,EngineReloadHandling)"/>
    /// </summary>
    /// <remarks>
    /// If not overriden <param name="ApiMajorVersion"/> and <param name="ApiMinorVersion"/> are always 5.3.
    /// All directory paths are set to where SavApi executing binary is located.
    /// </remarks>
    public class SavapiGlobalInitProperties
    {
        /// <summary>
        /// The defaults give API version 5.3.
        /// </summary>
        private uint apiMajorVersion = 5;

        private uint apiMinorVersion = 3;

        /// <summary>
        /// These defaults read Savapi.SavapiSdkBinPath when the instance is created. If the path
        /// changes afterwards, existing instances keep the old paths.
        /// </summary>
        private string engineDirectoryPath = Savapi.SavapiSdkBinPath;

        private string vdfsDirectoryPath = Savapi.SavapiSdkBinPath;

        private string avDllDirectoryPath = Savapi.SavapiSdkBinPath;

        /// <summary>
        /// For example, a bin path of C:\X gives the key file C:\X\HBEDV.KEY.
        /// </summary>
        private string keyFile = Path.Combine(Savapi.SavapiSdkBinPath, "HBEDV.KEY");


        /// <summary>
        /// Product ID
        /// </summary>
        public uint ProductId { get; set; }

        /// <summary>
        /// License key
        /// </summary>
        public string KeyFileName
        {
            get { return keyFile; }
            set { keyFile = value; }
        }

        /// <summary>
        /// API version major.
        /// </summary>
        public uint ApiMajorVersion
        {
            get
            {
                return apiMajorVersion;
            }
            set
            {
                apiMajorVersion = value;
            }
        }

        /// <summary>
        /// API version minor.
        /// </summary>
        public uint ApiMinorVersion
        {
            get
            {
                return apiMinorVersion;
            }
            set
            {
                apiMinorVersion = value;
            }
        }

        /// <summary>
        /// Contains the file name of virus scanning engine.
        /// </summary>
        public string EngineDirectoryPath
        {
            get
            {
                return engineDirectoryPath;
            }
            set
            {
                engineDirectoryPath = value;
            }
        }

        /// <summary>
        /// Contains the director of the virus database / virus filter .VDF and .VDZ.
        /// </summary>
        public string VdfsDirectoryPath
        {
            get
            {
                return vdfsDirectoryPath;
            }
            set
            {
                vdfsDirectoryPath = value;
            }
        }

        /// <summary>
        /// Contains the directory of the Savapi dlls.
        /// </summary>
        public string AvDllDirectoryPath
        {
            get
            {
                return avDllDirectoryPath;
            }
            set
            {
                avDllDirectoryPath = value;
            }
        }

        /// <summary>
        /// A shallow copy. All fields are strings or uints, so callers can change path properties
        /// on the copy without affecting the original.
        /// </summary>
        public SavapiGlobalInitProperties Clone()
        {
            return (SavapiGlobalInitProperties)this.MemberwiseClone();
        }
    }
}
