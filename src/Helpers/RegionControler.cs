/*
 * Keeps the app's language and region choices in local settings and supplies a fixed list of
 * selectable regions. Each getter returns the saved value or a default, and each setter writes the
 * same LocalSettings key ("Language" or "Region") that its getter reads; the language setter also
 * sets the app's primary language override. UpdateAutomaticRegion fills Region only when it has
 * never been saved, by asking a web lookup service for the device's public IP country and matching
 * that against AllRegion's codes. Once Region holds a value, whether the user chose it or
 * detection found it, detection no longer does anything.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Windows.Storage;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Linq;
using Windows.Globalization;
using Windows.System.UserProfile;


namespace PerfectTube.Helpers
{

    public class RegionControler
    {
        /// <summary>
        /// Json.NET fills these properties by matching JSON field names, which is why they keep the
        /// service's lowercase names; only country is read in this class.
        /// </summary>
        public class IpInfo
        {
            public string ip { get; set; }
            public string hostname { get; set; }
            public string city { get; set; }
            public string region { get; set; }
            public string country { get; set; }
            public string loc { get; set; }
            public string org { get; set; }
        }

        /// <summary>
        /// Name is the label for display; Code is the two-letter value that gets stored under the
        /// "Region" setting and compared against the IP lookup's country.
        /// </summary>
        public class CountryInfo {
            public string Name { get; set; }
            public string Code { get; set; }
        }

        /// <summary>
        /// Builds a new list on every call, so a caller can change its copy without affecting
        /// anyone else. The order is the worldwide entry first, then countries sorted by name.
        /// </summary>
        public static List<CountryInfo> AllRegion() {

            List<CountryInfo> list = new List<CountryInfo>();

            // The worldwide entry carries Code "US", the same value GetCurrentRegionCode returns
            // when nothing is saved, so choosing it and having no choice give the same code. An IP
            // lookup that reports "US" also matches this entry, because no other entry uses that
            // code.
            list.Add(new CountryInfo()
            {
                Name = "Worldwide (All)",
                Code = "US"
            });

            list.Add(new CountryInfo()
            {
                Name = "Algeria",
                Code = "DZ"
            });

            list.Add(new CountryInfo()
            {
                Name = "Argentina",
                Code = "AR"
            });

            list.Add(new CountryInfo()
            {
                Name = "Australia",
                Code = "AU"
            });

            list.Add(new CountryInfo()
            {
                Name = "Austria",
                Code = "AT"
            });

            list.Add(new CountryInfo()
            {
                Name = "Bahrain",
                Code = "BH"
            });

            list.Add(new CountryInfo()
            {
                Name = "Belgium",
                Code = "BE"
            });

            list.Add(new CountryInfo()
            {
                Name = "Bosnia and Herzegovina",
                Code = "BA"
            });

            list.Add(new CountryInfo()
            {
                Name = "Brazil",
                Code = "BR"
            });

            list.Add(new CountryInfo()
            {
                Name = "Bulgaria",
                Code = "BG"
            });

            list.Add(new CountryInfo()
            {
                Name = "Canada",
                Code = "CA"
            });

            list.Add(new CountryInfo()
            {
                Name = "Chile",
                Code = "CL"
            });

            list.Add(new CountryInfo()
            {
                Name = "Colombia",
                Code = "CO"
            });

            list.Add(new CountryInfo()
            {
                Name = "Croatia",
                Code = "HR"
            });

            list.Add(new CountryInfo()
            {
                Name = "Czech Republic",
                Code = "CZ"
            });

            list.Add(new CountryInfo()
            {
                Name = "Denmark",
                Code = "DK"
            });

            list.Add(new CountryInfo()
            {
                Name = "Egypt",
                Code = "EG"
            });

            list.Add(new CountryInfo()
            {
                Name = "Estonia",
                Code = "EE"
            });

            list.Add(new CountryInfo()
            {
                Name = "Finland",
                Code = "FI"
            });

            list.Add(new CountryInfo()
            {
                Name = "France",
                Code = "FR"
            });

            list.Add(new CountryInfo()
            {
                Name = "Germany",
                Code = "DE"
            });

            list.Add(new CountryInfo()
            {
                Name = "Ghana",
                Code = "GH"
            });

            list.Add(new CountryInfo()
            {
                Name = "Greece",
                Code = "GR"
            });

            list.Add(new CountryInfo()
            {
                Name = "Hong Kong",
                Code = "HK"
            });

            list.Add(new CountryInfo()
            {
                Name = "Hungary",
                Code = "HU"
            });

            list.Add(new CountryInfo()
            {
                Name = "Iceland",
                Code = "IS"
            });

            list.Add(new CountryInfo()
            {
                Name = "India",
                Code = "IN"
            });

            list.Add(new CountryInfo()
            {
                Name = "Indonesia",
                Code = "ID"
            });

            list.Add(new CountryInfo()
            {
                Name = "Ireland",
                Code = "IE"
            });

            list.Add(new CountryInfo()
            {
                Name = "Israel",
                Code = "IL"
            });

            list.Add(new CountryInfo()
            {
                Name = "Italy",
                Code = "IT"
            });

            list.Add(new CountryInfo()
            {
                Name = "Japan",
                Code = "JP"
            });

            list.Add(new CountryInfo()
            {
                Name = "Jordan",
                Code = "JO"
            });

            list.Add(new CountryInfo()
            {
                Name = "Kenya",
                Code = "KE"
            });

            list.Add(new CountryInfo()
            {
                Name = "Kuwait",
                Code = "KW"
            });

            list.Add(new CountryInfo()
            {
                Name = "Latvia",
                Code = "LV"
            });

            list.Add(new CountryInfo()
            {
                Name = "Lebanon",
                Code = "LB"
            });

            list.Add(new CountryInfo()
            {
                Name = "Libya",
                Code = "LY"
            });

            list.Add(new CountryInfo()
            {
                Name = "Lithuania",
                Code = "LT"
            });

            list.Add(new CountryInfo()
            {
                Name = "Luxembourg",
                Code = "LU"
            });

            list.Add(new CountryInfo()
            {
                Name = "Macedonia",
                Code = "MK"
            });

            list.Add(new CountryInfo()
            {
                Name = "Malaysia",
                Code = "MY"
            });

            list.Add(new CountryInfo()
            {
                Name = "Mexico",
                Code = "MX"
            });

            list.Add(new CountryInfo()
            {
                Name = "Montenegro",
                Code = "ME"
            });

            list.Add(new CountryInfo()
            {
                Name = "Morocco",
                Code = "MA"
            });

            list.Add(new CountryInfo()
            {
                Name = "Netherlands",
                Code = "NL"
            });

            list.Add(new CountryInfo()
            {
                Name = "New Zealand",
                Code = "NZ"
            });

            list.Add(new CountryInfo()
            {
                Name = "Nigeria",
                Code = "NG"
            });

            list.Add(new CountryInfo()
            {
                Name = "Norway",
                Code = "NO"
            });

            list.Add(new CountryInfo()
            {
                Name = "Oman",
                Code = "OM"
            });

            list.Add(new CountryInfo()
            {
                Name = "Peru",
                Code = "PE"
            });

            list.Add(new CountryInfo()
            {
                Name = "Philippines",
                Code = "PH"
            });

            list.Add(new CountryInfo()
            {
                Name = "Poland",
                Code = "PL"
            });

            list.Add(new CountryInfo()
            {
                Name = "Portugal",
                Code = "PT"
            });

            list.Add(new CountryInfo()
            {
                Name = "Puerto Rico",
                Code = "PR"
            });

            list.Add(new CountryInfo()
            {
                Name = "Qatar",
                Code = "QA"
            });

            list.Add(new CountryInfo()
            {
                Name = "Romania",
                Code = "RO"
            });

            list.Add(new CountryInfo()
            {
                Name = "Russia",
                Code = "RU"
            });

            list.Add(new CountryInfo()
            {
                Name = "Saudi Arabia",
                Code = "SA"
            });

            list.Add(new CountryInfo()
            {
                Name = "Senegal",
                Code = "SN"
            });

            list.Add(new CountryInfo()
            {
                Name = "Serbia",
                Code = "RS"
            });

            list.Add(new CountryInfo()
            {
                Name = "Singapore",
                Code = "SG"
            });

            list.Add(new CountryInfo()
            {
                Name = "Slovakia",
                Code = "SK"
            });

            list.Add(new CountryInfo()
            {
                Name = "Slovenia",
                Code = "SI"
            });

            list.Add(new CountryInfo()
            {
                Name = "South Africa",
                Code = "ZA"
            });

            list.Add(new CountryInfo()
            {
                Name = "South Korea",
                Code = "KR"
            });

            list.Add(new CountryInfo()
            {
                Name = "Spain",
                Code = "ES"
            });

            list.Add(new CountryInfo()
            {
                Name = "Sweden",
                Code = "SE"
            });

            list.Add(new CountryInfo()
            {
                Name = "Switzerland",
                Code = "CH"
            });

            list.Add(new CountryInfo()
            {
                Name = "Taiwan",
                Code = "TW"
            });

            list.Add(new CountryInfo()
            {
                Name = "Tanzania",
                Code = "TZ"
            });

            list.Add(new CountryInfo()
            {
                Name = "Thailand",
                Code = "TH"
            });

            list.Add(new CountryInfo()
            {
                Name = "Tunisia",
                Code = "TN"
            });

            list.Add(new CountryInfo()
            {
                Name = "Turkey",
                Code = "TR"
            });

            list.Add(new CountryInfo()
            {
                Name = "Uganda",
                Code = "UG"
            });

            list.Add(new CountryInfo()
            {
                Name = "Ukraine",
                Code = "UA"
            });
            list.Add(new CountryInfo()
            {
                Name = "United Arab Emirates",
                Code = "AE"
            });

            list.Add(new CountryInfo()
            {
                Name = "United Kingdom",
                Code = "GB"
            });

            list.Add(new CountryInfo()
            {
                Name = "Vietnam",
                Code = "VN"
            });

            list.Add(new CountryInfo()
            {
                Name = "Yemen",
                Code = "YE"
            });

            list.Add(new CountryInfo()
            {
                Name = "Zimbabwe",
                Code = "ZW"
            });


            return list;
        }

        /// <summary>
        /// Compares the primary language subtag case-insensitively. For example, "be-BY" or "BE"
        /// splits to "be" and yields "en-US", while "fr-FR" splits to "fr" and is returned
        /// unchanged. A code without '-' is compared whole.
        /// </summary>
        public static string GetCurrentLanguageCodeForGooogle()
        {
            var code = RegionControler.GetCurrentLanguageCode();

            if (code.ToLower().Split('-')[0] == "be")
            {
                return "en-US";
            }

            return code;
        }

        /// <summary>
        /// Precedence is the saved "Language" setting first, then the first entry of the user's
        /// preferred languages, then "en-US". The cast assumes the stored value is a string, which
        /// SetCurrentLanguageCode guarantees.
        /// </summary>
        public static string GetCurrentLanguageCode()
        {
            if (ApplicationData.Current.LocalSettings.Values.ContainsKey("Language"))
            {
                return (string)ApplicationData.Current.LocalSettings.Values["Language"];
            }

            // Any exception while reading the preference list is swallowed, so the method falls
            // through to the "en-US" default instead of failing.
            try {
                return GlobalizationPreferences.Languages[0];
            }
            catch (Exception) {

            }
            return "en-US";
        }

        /// <summary>
        /// Saving the code makes GetCurrentLanguageCode return it from then on instead of the
        /// system preference. Setting PrimaryLanguageOverride changes the language the platform
        /// uses to pick app resources.
        /// </summary>
        public static void SetCurrentLanguageCode(string code)
        {
            ApplicationData.Current.LocalSettings.Values["Language"] = code;
            ApplicationLanguages.PrimaryLanguageOverride = code;
        }

        /// <summary>
        /// Writing this key also turns off UpdateAutomaticRegion, which acts only while "Region" is
        /// absent.
        /// </summary>
        public static void SetCurrentRegionCode(string code)
        {
            ApplicationData.Current.LocalSettings.Values["Region"] = code;
        }

        /// <summary>
        /// Returns "US" when no region has been saved yet, which is the same code as the "Worldwide
        /// (All)" entry.
        /// </summary>
        public static string GetCurrentRegionCode()
        {
            if (ApplicationData.Current.LocalSettings.Values.ContainsKey("Region"))
            {
                return (string)ApplicationData.Current.LocalSettings.Values["Region"];
            }
            return "US";
        }

        /// <summary>
        /// Does nothing once "Region" exists, so it can be called on every start and detects the
        /// region at most once successfully.
        /// </summary>
        public static async Task UpdateAutomaticRegion() {
            if (!ApplicationData.Current.LocalSettings.Values.ContainsKey("Region"))
            {
                // Skips the request when no network connection is reported, leaving Region unset
                // so a later call can try again.
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    // The using declaration disposes the client when the method returns, after the
                    // request has finished.
                    using var client = new HttpClient();
                    // Any failure here is swallowed, whether from the request, the JSON parse or
                    // the matching. Region then stays unset and a later call retries.
                    try
                    {
                        // The whole response body is deserialized into IpInfo, and the result is
                        // checked for null before its country is read.
                        var ipInfo = JsonConvert.DeserializeObject<IpInfo>(await client.GetStringAsync(new Uri("http://ipinfo.io/json")));
                        if (ipInfo != null) {
                            // Matching ignores case. For example, country "de" lowercases to "de",
                            // matches Germany's "DE" and saves "DE". A country missing from the
                            // list, such as "CN", matches nothing, so nothing is saved and
                            // GetCurrentRegionCode keeps returning "US".
                            var countryInfos = AllRegion().Where(x => x.Code.ToLower() == ipInfo.country.ToLower()).ToArray();
                            if ( countryInfos.Any()) {
                                // Stores the list's own code, so its casing is the list's and not
                                // the service's.
                                ApplicationData.Current.LocalSettings.Values["Region"] = countryInfos.First().Code;
                            }
                            
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }

        }
    }
}
