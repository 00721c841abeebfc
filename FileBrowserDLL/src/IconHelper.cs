using System.Windows.Forms;
using System.Resources;
namespace FileBrowserDLL
{
	/// <summary>
	/// Return image index for file type
	/// </summary>
	public static class IconHelper
	{
		/// <summary>
		/// Positions in the tree's image list: plain icons fill 0 to 17 and the cut icons fill 18
		/// to 35, so the image list must keep this exact order.
		/// </summary>
		private enum IMAGEINDEX
		{
			FOLDER			= 0,
			FX				= 1,
			BMP				= 2,
			DDS				= 3,
			DIB				= 4,
			HDR				= 5,
			JPG				= 6,
			PFM				= 7,
			PNG				= 8,
			PPM				= 9,
			SPRITEFONT		= 10,
			TGA				= 11,
			FBX				= 12,
			X				= 13,
			XACT			= 14,
			XAP				= 15,
			UNKNOW			= 16,
			TXT				= 17,
			/// <summary>
			/// The cut block does not keep the plain order at its end: TXT_CUT is 34 and UNKNOW_CUT
			/// is 35, while UNKNOW is 16 and TXT is 17. So cut is not always plain + 18, and the
			/// switches below must be used instead of arithmetic.
			/// </summary>
			FOLDER_CUT		= 18,
			FX_CUT			= 19,
			BMP_CUT			= 20,
			DDS_CUT			= 21,
			DIB_CUT			= 22,
			HDR_CUT			= 23,
			JPG_CUT			= 24,
			PFM_CUT			= 25,
			PNG_CUT			= 26,
			PPM_CUT			= 27,
			SPRITEFONT_CUT	= 28,
			TGA_CUT			= 29,
			FBX_CUT			= 30,
			X_CUT			= 31,
			XACT_CUT		= 32,
			XAP_CUT			= 33,
			TXT_CUT			= 34,
			UNKNOW_CUT		= 35
		}

		/// <summary>
		/// Return image index for file type
		/// </summary>
		/// <param name="sType"></param>
		/// <returns></returns>

		public static int	GetImageIndex( string sType )
		{
			// The match is exact and case-sensitive, so ".PNG" or ".Jpg" fall to UNKNOW. The key
			// includes the leading dot, as given by FileInfo.Extension, and an empty extension
			// also gives UNKNOW.
			switch( sType )
			{
			// 1,fx
			case ".fx":
				return (int)IMAGEINDEX.FX;
				// 2,bmp
			case ".bmp":
				return (int)IMAGEINDEX.BMP;
				// 3,dds
			case ".dds":
				return (int)IMAGEINDEX.DDS;
				// 4,dib
			case ".dib":
				return (int)IMAGEINDEX.DIB;
				// 5,hdr
			case ".hdr":
				return (int)IMAGEINDEX.HDR;
				// 6,jpg
			case ".jpg":
				return (int)IMAGEINDEX.JPG;
				// 7,pfm
			case ".pfm":
				return (int)IMAGEINDEX.PFM;
				// 8,png
			case ".png":
				return (int)IMAGEINDEX.PNG;
				// 9,ppm
			case ".ppm":
				return (int)IMAGEINDEX.PPM;
				// 10,.spritefont
			case ".spritefont":
				return (int)IMAGEINDEX.SPRITEFONT;
				// 11,tga
			case ".tga":
				return (int)IMAGEINDEX.TGA;
				// 12,fbx
			case ".fbx":
				return (int)IMAGEINDEX.FBX;
				// 13,x
			case ".x":
				return (int)IMAGEINDEX.X;
				// 14,xact
			case ".xact":
				return (int)IMAGEINDEX.XACT;
				// 15,xap
			case ".xap":
				return (int)IMAGEINDEX.XAP;
				// 17,txt
			case ".txt":
				return (int)IMAGEINDEX.TXT;
				// 16,other type
			default:
				return (int)IMAGEINDEX.UNKNOW;
			}
		}

		/// <summary>
		/// Gets the icon's index in image list for Cut .
		/// </summary>
		/// <param name="nIndex">All icons's index in image list</param>
		/// <returns>Cut icon's index for file item</returns>
		public static int	GetCutIndex(int nIndex )
		{
			// Any index outside 0 to 17, including an index that is already cut, maps to
			// UNKNOW_CUT. Calling this twice therefore loses the real type.
			switch( nIndex )
			{
			// 0,folder
			case (int)IMAGEINDEX.FOLDER:
				return (int)IMAGEINDEX.FOLDER_CUT;
			// 1,fx
			case (int)IMAGEINDEX.FX:
				return (int)IMAGEINDEX.FX_CUT;
				// 2,bmp
			case (int)IMAGEINDEX.BMP:
				return (int)IMAGEINDEX.BMP_CUT;
				// 3,dds
			case (int)IMAGEINDEX.DDS:
				return (int)IMAGEINDEX.DDS_CUT;
				// 4,dib
			case (int)IMAGEINDEX.DIB:
				return (int)IMAGEINDEX.DIB_CUT;
				// 5,hdr
			case (int)IMAGEINDEX.HDR:
				return (int)IMAGEINDEX.HDR_CUT;
				// 6,jpg
			case (int)IMAGEINDEX.JPG:
				return (int)IMAGEINDEX.JPG_CUT;
				// 7,pfm
			case (int)IMAGEINDEX.PFM:
				return (int)IMAGEINDEX.PFM_CUT;
				// 8,png
			case (int)IMAGEINDEX.PNG:
				return (int)IMAGEINDEX.PNG_CUT;
				// 9,ppm
			case (int)IMAGEINDEX.PPM:
				return (int)IMAGEINDEX.PPM_CUT;
				// 10,.spritefont
			case (int)IMAGEINDEX.SPRITEFONT:
				return (int)IMAGEINDEX.SPRITEFONT_CUT;
				// 11,tga
			case (int)IMAGEINDEX.TGA:
				return (int)IMAGEINDEX.TGA_CUT;
				// 12,fbx
			case (int)IMAGEINDEX.FBX:
				return (int)IMAGEINDEX.FBX_CUT;
				// 13,x
			case (int)IMAGEINDEX.X:
				return (int)IMAGEINDEX.X_CUT;
				// 14,xact
			case (int)IMAGEINDEX.XACT:
				return (int)IMAGEINDEX.XACT_CUT;
				// 15,xap
			case (int)IMAGEINDEX.XAP:
				return (int)IMAGEINDEX.XAP_CUT;
				// 16,other type
			case (int)IMAGEINDEX.UNKNOW:
				return (int)IMAGEINDEX.UNKNOW_CUT;
				// 17,txt
			case (int)IMAGEINDEX.TXT:
				return (int)IMAGEINDEX.TXT_CUT;
			// For example, 20 (BMP_CUT) passed in here gives 35.
			default:
				return (int)IMAGEINDEX.UNKNOW_CUT;
			}
		}

		/// <summary>
		/// Gets the icons index in image list from cutted index
		/// </summary>
		/// <param name="nIndex">Cutted index</param>
		/// <returns>Orignial index in image list</returns>
		public static int	GetIndexFromCut(int nIndex )
		{
			// Every value outside 18 to 35, including a plain index, maps to UNKNOW (16). For
			// example, TXT_CUT 34 gives 17 and UNKNOW_CUT 35 gives 16.
			switch( nIndex )
			{
			// 0,folder
			case (int)IMAGEINDEX.FOLDER_CUT:
				return (int)IMAGEINDEX.FOLDER;
			// 1,fx
			case (int)IMAGEINDEX.FX_CUT:
				return (int)IMAGEINDEX.FX;
				// 2,bmp
			case (int)IMAGEINDEX.BMP_CUT:
				return (int)IMAGEINDEX.BMP;
				// 3,dds
			case (int)IMAGEINDEX.DDS_CUT:
				return (int)IMAGEINDEX.DDS;
				// 4,dib
			case (int)IMAGEINDEX.DIB_CUT:
				return (int)IMAGEINDEX.DIB;
				// 5,hdr
			case (int)IMAGEINDEX.HDR_CUT:
				return (int)IMAGEINDEX.HDR;
				// 6,jpg
			case (int)IMAGEINDEX.JPG_CUT:
				return (int)IMAGEINDEX.JPG;
				// 7,pfm
			case (int)IMAGEINDEX.PFM_CUT:
				return (int)IMAGEINDEX.PFM;
				// 8,png
			case (int)IMAGEINDEX.PNG_CUT:
				return (int)IMAGEINDEX.PNG;
				// 9,ppm
			case (int)IMAGEINDEX.PPM_CUT:
				return (int)IMAGEINDEX.PPM;
				// 10,.spritefont
			case (int)IMAGEINDEX.SPRITEFONT_CUT:
				return (int)IMAGEINDEX.SPRITEFONT;
				// 11,tga
			case (int)IMAGEINDEX.TGA_CUT:
				return (int)IMAGEINDEX.TGA;
				// 12,fbx
			case (int)IMAGEINDEX.FBX_CUT:
				return (int)IMAGEINDEX.FBX;
				// 13,x
			case (int)IMAGEINDEX.X_CUT:
				return (int)IMAGEINDEX.X;
				// 14,xact
			case (int)IMAGEINDEX.XACT_CUT:
				return (int)IMAGEINDEX.XACT;
				// 15,xap
			case (int)IMAGEINDEX.XAP_CUT:
				return (int)IMAGEINDEX.XAP;
				// 16,other type
			case (int)IMAGEINDEX.UNKNOW_CUT:
				return (int)IMAGEINDEX.UNKNOW;
			case (int)IMAGEINDEX.TXT_CUT:
				return (int)IMAGEINDEX.TXT;
				// 16,other type
			default:
				return (int)IMAGEINDEX.UNKNOW;
			}
		}
	}
}
