/*
 * Holds shared values for the diagnostics code: dataset column and table names, font sizes,
 * default numbers, a display color and integer status codes. The class is sealed and exposes its
 * values only through constants and one static property.
 */
using System.Drawing;

namespace Oblafen.Licensing.KeyDiag
{      
   internal sealed class Constants
  {
      /// <summary>
      /// Name of the Dataset Column for Entity Name storage.
      /// </summary>
      public const string ITEM_NAME_COLUMN = "ItemName";

      /// <summary>
      /// Name of the Dataset Column for Entity Value storage.
      /// </summary>
      public const string ITEM_VALUE_COLUMN = "ItemValue";

      public const int MILLENIUM = 2000;

      public const float FONT_SIZE_DEFAULT = 10;

      public const float FONT_SIZE_CAPTION = 18;

      public const float FONT_SIZE_OPTIONS = 10;

      public const float FONT_SIZE_CAPTION_OPTIONS = 14;

      public const int KEY_BUFFER_SIZE = 496;

      public const float DEFAULT_MULTIPLIER = 1;

      public const int DEFAULT_UNLIMITED = -1;

	  public const int NUMBER_OF_OBLAFEN_PRODUCTS= 40;

	  public const string DEFAULT_TABLE_NAME = "LicenseData";

	  /// <summary>
	  /// Exposed as a static property over a readonly field because Color is a struct and cannot be
	  /// declared const.
	  /// </summary>
	  public static Color SYSTEM_COLOR{		  
		  get { return _system_color;}
	  }

	  private static readonly Color _system_color = Color.White;
      
      public const string CUSTOM_HTML_COLOR = "#e5ecf3";

      /// <summary>
      /// Several codes share the value 0, so a result of 0 cannot tell OK, SUCCESS and NOT_EXPIRED
      /// apart; the error codes from 100 up rise in steps of 100.
      /// </summary>
      public const int CCFLIC_OK = 0;
      public const int CCFLIC_SUCCESS = 0;
      public const int CCFLIC_NOT_EXPIRED = 0;
      public const int CCFLIC_ERROR = 1;
      public const int CCFLIC_REREGISTER = 2;	
      public const int CCFLIC_WAIT = 3;
      public const int CCFLIC_NO_LIC = 4;
      public const int CCFLIC_NO_KEY = 5;
      public const int CCFLIC_NO_PRODUCT = 6;
      public const int CCFLIC_ERR_LIC_REMOVED = 100;
      public const int CCFLIC_ERR_LIC_AVAILABLE = 200;
      public const int CCFLIC_ERR_LIC_EXPIRED = 300;
      public const int CCFLIC_ERR_LIC_CHANGE = 400;
      public const int CCFLIC_SERVICE_ERROR = 500;

  }
}
