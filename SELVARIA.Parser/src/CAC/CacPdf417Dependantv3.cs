using System;

namespace SELVARIA.CAC
{
    /// <summary>
    /// Binds the v3 dependent layout; the base constructor picks the element map from the version.
    /// </summary>
    [CACPDF417Parser("Common Access Card v3", Priority = 1, Guid = "{B9BFDBC7-A326-4D86-AF47-F553DD6DA14E}")]
    public class CacPdf417Dependantv3 : DependantBaseCacPaser
    {        
        /// <summary>
        /// Initializes a new instance of the <see cref="CacPdf417Dependantv3"/> class.
        /// </summary>
        public CacPdf417Dependantv3() : base(3)
        {
        }

    }
}
