/*
 * Static helpers for the viewer: converting a font's height to whole pixels at a control's screen
 * resolution, finding the directory that holds the executing assembly, and joining the messages of
 * an exception chain into one string.
 */
namespace Oblafen.Licensing.KeyDiag
{
	using System;
	using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
	using System.Drawing;
    using System.Xml.Xsl;
    using System.Xml.XPath;
    using Oblafen.Utilities;

    /// <summary>
    /// Utility class contains common publibc static functions as well as static member variables 
    /// which can be accessed by all the functions.
    /// </summary>
    /// 
	public sealed class Utility
	{
		private Utility()
		{			
		}
		
		public static int GetFontHeightInPixels(Control controlObj, Font fontObj)
		{
			int result = 0;

			float heightInPixels;
			// A null control throws ErrorInvalidArgument, naming the method and the parameter.
			if( controlObj != null )
			{
				using( Graphics grObj = controlObj.CreateGraphics() )
				{
					float yPixelsPerInch = grObj.DpiY; // ypixels per inch, usually 96
					float heightInDisplayUnits = fontObj.GetHeight();
					// Scales the font height by the control's vertical DPI over 72 and rounds it:
					// a height of 12 at 96 DPI gives 12 × 96 / 72 = 16 pixels.
					heightInPixels = heightInDisplayUnits * yPixelsPerInch / 72; // 72 points per inch

					result = (int) Math.Round( heightInPixels );
				}
			}
			else
			{
				throw new KeyDiagException(OblafenExceptionSeverity.Failure, KeyDiagException.ErrorInvalidArgument, null, "GetFontHeightInPixels", "controlObj");
			}

			return result;
		}

        public static string GetCurrentAssemblyPath()
        {
            string currentAssemblyPath = "";
            try
            {
                // Get the Assembly implementing this interface
                DirectoryInfo assemblyFileInfo = new DirectoryInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);

                // The assembly's file path is wrapped in DirectoryInfo only to take its Parent, so
                // the result is the folder containing the assembly file, which the display builder
                // extends with \ConfigFiles.
                currentAssemblyPath = assemblyFileInfo.Parent.FullName;


            }
            catch (Exception ex)
            {
                throw new KeyDiagException(OblafenExceptionSeverity.Failure, KeyDiagException.ErrorUtilityMethodFailure, ex, "GetCurrentAssemblyPath");
            }
            return currentAssemblyPath;
        }

        public static string GetExceptionMessage(Exception ex)
        {
            string msg = "";
            
            // Walks from the outermost exception inward, following each message with a line of ten
            // dashes, so the result ends with a separator and is empty for a null exception.
            while (ex != null)
            {
                msg = msg + ex.Message + Environment.NewLine + "----------" + Environment.NewLine;

                ex = ex.InnerException;
            }

            return msg;
        }
    }
}
