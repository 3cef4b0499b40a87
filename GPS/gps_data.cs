/*
 * Keeps seven file and folder path settings as string values under the "GpsProductTools" key, read
 * and written through RegeditControler. Each static property reads the value named after itself on
 * every get, with no caching. It turns a null result into an empty string, so callers always get a
 * string. Each setter writes the same value name back, so a later get returns what was last set.
 */
namespace GPS
{
    /// <summary>
    /// Has no fields, so all state lives in the store behind RegeditControler and any code that
    /// writes the same names shares it.
    /// </summary>
    class gps_data
    {
        public static string DATA_FILEPATH
        {
            get
            {
                // Passes "" as the default value, and the null check below covers a null return.
                object retval = RegeditControler.get_reg_value("GpsProductTools", "DATA_FILEPATH","");

                 if (retval == null)
                 {
                     return "";
                 }
                 // ToString turns a stored value that is not a string into text.
                 return retval.ToString();

            }
            set
            {
                // Writes to the same value name the getter reads; if the two names differed, a set
                // would not show up on the next get.
                RegeditControler.set_reg_value("GpsProductTools", "DATA_FILEPATH", value);
            }
        }


        public static string VOICE_FILEPATH
        {
            get
            {
                object retval = RegeditControler.get_reg_value("GpsProductTools", "VOICE_FILEPATH", "");

                 if (retval == null)
                 {
                     return "";
                 }
                 return retval.ToString();
            }
            set
            {
                RegeditControler.set_reg_value("GpsProductTools", "VOICE_FILEPATH", value);
            }
        }

        /// <summary>
        /// Stored under its own value name, apart from VOICE_FILEPATH, so setting one leaves the
        /// other unchanged.
        /// </summary>
        public static string START_VOICE_FILEPATH
        {
            get
            {
                object retval = RegeditControler.get_reg_value("GpsProductTools", "START_VOICE_FILEPATH", "");

                 if (retval == null)
                 {
                     return "";
                 }
                 return retval.ToString();
               
            }
            set
            {
                RegeditControler.set_reg_value("GpsProductTools", "START_VOICE_FILEPATH", value);
            }
        }


        public static string FLASH_DATA_FILEPATH
        {
            get
            {
                object retval = RegeditControler.get_reg_value("GpsProductTools", "FLASH_DATA_FILEPATH", "");

                 if (retval == null)
                 {
                     return "";
                 }
                 return retval.ToString();
                
            }
            set
            {
                RegeditControler.set_reg_value("GpsProductTools", "FLASH_DATA_FILEPATH", value);
            }
        }

        public static string MCU_FILEPATH
        {
            get
            {
                object retval = RegeditControler.get_reg_value("GpsProductTools", "MCU_FILEPATH", "");

                 if (retval == null)
                 {
                     return "";
                 }
                 return retval.ToString();
               
            }
            set
            {
                RegeditControler.set_reg_value("GpsProductTools", "MCU_FILEPATH", value);
            }
        }

        public static string GPS_SAVE_PATH
        {
            get
            {
                object retval = RegeditControler.get_reg_value("GpsProductTools", "GPS_SAVE_PATH", "");

                 if (retval == null)
                 {
                     return "";
                 }
                 return retval.ToString();
               
            }
            set
            {
                RegeditControler.set_reg_value("GpsProductTools", "GPS_SAVE_PATH", value);
            }
        }

        /// <summary>
        /// Uses a different value name from GPS_SAVE_PATH, so the two paths can differ.
        /// </summary>
        public static string GPS_PATH
        {
            get
            {
                object retval = RegeditControler.get_reg_value("GpsProductTools", "GPS_PATH", "");

                // Same null-to-empty rule as the other getters, so an empty result may mean an
                // unset value or a stored empty string.
                if (retval == null)
                {
                    return "";
                }
                return retval.ToString();

            }
            set
            {
                RegeditControler.set_reg_value("GpsProductTools", "GPS_PATH", value);
            }
        }



    }
}
