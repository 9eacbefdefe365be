/*
 * Holds texture sampler settings as strings and converts them to and from a compact descriptor.
 * The settings are the min, mag and mip filters, the anisotropy level, U and V addressing, and the
 * border color. The descriptor is six one-character codes in that order, followed by the border
 * color text. Filter and address codes are translated between short and long forms through the
 * static keywords table.
 */
using System;
using System.Collections.Generic;
using SyveVel.Configuration.Sampler;


namespace SyveVel.Environment.Texture.Feeder{
    //ver página expresiones de los filtros 3D para ver vales posibles http://msdn2.microsoft.com/en-us/library/bb172518.aspx
    //ver página expresiones AdressU y adress V http://msdn2.microsoft.com/fr-fr/library/bb172634(en-us,VS.85).aspx
    //borderColor generalmente expresado mediante 0xAARRVVBBB, ver pagina http://msdn2.microsoft.com/en-us/library/bb172559(VS.85).aspx

    public class BCSampler{

        /// <summary>
        /// Must be assigned before the descriptor constructor or generateDescriptor is used.
        /// DEFAULT is built from long names and does not need it.
        /// </summary>
        public static BCSamplerKeywords keywords;

        public static BCSampler DEFAULT = new BCSampler("LINEAR", "LINEAR", "LINEAR", "0", "WRAP", "WRAP", "0xffffffff");

        public string MinFilter;
        public string MagFilter;
        public string MipFilter;

        public string anisotropicLevel;


        public string AddressU;
        public string AddressV;

        public string BorderColor;

        public BCSampler(string MinFilter, string MagFilter, string MipFilter, string anisotropicLevel,
                        string AddressU, string AddressV, 
                        string BorderColor){
            this.MinFilter = MinFilter;
            this.MagFilter = MagFilter;
            this.MipFilter = MipFilter;

            this.anisotropicLevel = anisotropicLevel; 

            this.AddressU = AddressU;
            this.AddressV = AddressV;

            this.BorderColor = BorderColor;
        }
        

        /// <summary>
        /// Parses by fixed position: each of the first six characters is one code, and everything
        /// after them is the border color. If keywords maps LINEAR to L and WRAP to W,
        /// "LLL0WW0xffffffff" rebuilds DEFAULT. A description shorter than six characters makes
        /// Substring throw.
        /// </summary>
        public BCSampler(string description) { 
            char[] dim = description.Substring(0, 6).ToCharArray();
            MinFilter = keywords.getLongByShort(dim[0].ToString());
            MagFilter = keywords.getLongByShort(dim[1].ToString());
            MipFilter = keywords.getLongByShort(dim[2].ToString());
            anisotropicLevel = dim[3].ToString();
            AddressU = keywords.getLongByShort( dim[4].ToString());
            AddressV = keywords.getLongByShort( dim[5].ToString());
            BorderColor = description.Remove(0, 6);
        }

        /// <summary>
        /// Inverse of the descriptor constructor. The output parses back only if each short code
        /// and anisotropicLevel are exactly one character long.
        /// </summary>
        public string generateDescriptor() {
            string returnValue = "";
            returnValue += keywords.getShortByLong(MinFilter);
            returnValue += keywords.getShortByLong(MagFilter);
            returnValue += keywords.getShortByLong(MipFilter);
            returnValue += anisotropicLevel;
            returnValue += keywords.getShortByLong(AddressU);
            returnValue += keywords.getShortByLong(AddressV);
            returnValue += BorderColor;
            return returnValue;
        }
    }
}
