/*
 * Moves production data between the connected unit and a licensing web page shown in a WebBrowser
 * control. Values are read from the unit by variable name through Variables and written into page
 * elements by id. They are read back from the page as a ProductionData and sent to the unit
 * through Variables.SafeWriteToEcu. FillComparisonValues and WriteProductionDataToController do
 * nothing unless ConnectionManager reports application mode. LoadHomePage fills and submits the
 * login form, and LoadUserPage fills the edit form. Each method works on the document already
 * loaded in the control, so it must only be called after the matching page has finished loading.
 */
using System;
using System.Windows.Forms;

namespace Enable_Tool_NG
{
    /// <summary>
    /// Holds no state of its own; every method reads and writes the current _webBrowser1.Document,
    /// so calls for one page must not run while the control shows another.
    /// </summary>
    internal static class LoadLicensingData
    {
        /// <summary>
        /// Replaces the element's content with a span that holds its current text, shown in
        /// uppercase Verdana in the given color. For example, text "False" with color "red" is
        /// shown as FALSE in red. The text must be set before this call, because the span is built
        /// from InnerText at the moment of the call.
        /// </summary>
        private static void ChangeStyle(HtmlElement _element, string _color)
        {
            _element.InnerHtml =
                string.Format("<span style='text-transform: uppercase;font-family:verdana;color:{1};'>{0}</span>",
                    _element.InnerText, _color);
        }
        /// <summary>
        /// Reads eight production values from the unit and writes them into the
        /// Controller_Production_* cells. It then compares each one with the proposed value in the
        /// matching new* cell and marks the Match_* cell as True in green or False in red.
        /// </summary>
        internal static void FillComparisonValues(WebBrowser _webBrowser1)
        {
            
            // Outside application mode the method returns before reading anything, so the page
            // keeps whatever it showed before.
            ConnectionManager.ConnectionManagerStates status = ConnectionManager.GetConnectionStatus();
            if (status != ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
            {
                return;
            }
            
            // The three date parts are read with MemAddress.Eeprom and the five info fields with
            // 5000 as the second argument. A null result means no value was read, and the matching
            // cell is then left unchanged.
            string prodYear = Variables.GetStringValueFromDb("PROD_M_Prod_Year", Variables.MemAddress.Eeprom);
            string prodMonth = Variables.GetStringValueFromDb("PROD_M_Prod_Month", Variables.MemAddress.Eeprom);
            string prodDay = Variables.GetStringValueFromDb("PROD_M_Prod_Day", Variables.MemAddress.Eeprom);
            string prodInfo2 = Variables.GetStringValueFromDb("PROD_C_HW_Prod_Info_2", 5000);
            string prodInfo3 = Variables.GetStringValueFromDb("PROD_C_HW_Prod_Info_3", 5000);
            string prodInfo4 = Variables.GetStringValueFromDb("PROD_C_HW_Prod_Info_4", 5000);
            string prodInfo5 = Variables.GetStringValueFromDb("PROD_C_HW_Prod_Info_5", 5000);
            string prodInfo6 = Variables.GetStringValueFromDb("PROD_C_HW_Prod_Info_6", 5000);

            // The date cells are not checked for null, so whenever a date value was read, the page
            // must contain the matching Controller_Production_* element or the assignment throws.
            if (prodYear != null)
            {
                HtmlElement yearElement = _webBrowser1.Document.GetElementById("Controller_Production_Year");

                yearElement.InnerText = prodYear;
            }

            if (prodMonth != null)
            {
                _webBrowser1.Document.GetElementById("Controller_Production_Month").InnerText = prodMonth;
            }
            if (prodDay != null)
            {
                _webBrowser1.Document.GetElementById("Controller_Production_Day").InnerText = prodDay;
            }

            // The info cells are optional: each one is written only when the element exists and a
            // value was read, so a page without some of these cells still fills the rest.
            HtmlElement prodInfo2Element = _webBrowser1.Document.GetElementById("Controller_Production_ProjectID");
            if (prodInfo2Element != null &&  prodInfo2 != null)
            {
                _webBrowser1.Document.GetElementById("Controller_Production_ProjectID").InnerText = prodInfo2;
            }

            HtmlElement prodInfo3Element = _webBrowser1.Document.GetElementById("Controller_Production_VariantID");
            if (prodInfo3Element != null && prodInfo3 != null)
            {
                _webBrowser1.Document.GetElementById("Controller_Production_VariantID").InnerText = prodInfo3;
            }

            HtmlElement prodInfo4Element = _webBrowser1.Document.GetElementById("Controller_Production_newPROD_C_HW_PROD_INFO_4");
            if (prodInfo4Element != null &&  prodInfo4 != null)
            {
                _webBrowser1.Document.GetElementById("Controller_Production_newPROD_C_HW_PROD_INFO_4").InnerText = prodInfo4;
            }

            HtmlElement prodInfo5Element = _webBrowser1.Document.GetElementById("Controller_Production_newPROD_C_HW_PROD_INFO_5");
            if (prodInfo5Element != null && prodInfo5 != null)
            {
                _webBrowser1.Document.GetElementById("Controller_Production_newPROD_C_HW_PROD_INFO_5").InnerText = prodInfo5;
            }

            HtmlElement prodInfo6Element = _webBrowser1.Document.GetElementById("Controller_Production_newHW_Magic_Code");
            if (prodInfo6Element != null && prodInfo6 != null)
            {
                _webBrowser1.Document.GetElementById("Controller_Production_newHW_Magic_Code").InnerText = prodInfo6;
            }

            // The proposed values are taken as displayed text from the new* elements, which
            // LoadUserPage fills. All eight elements must exist, since InnerText is read without a
            // null check.
            string webDay = _webBrowser1.Document.GetElementById("newDay").InnerText;
            string webMonth = _webBrowser1.Document.GetElementById("newMonth").InnerText;
            string webYear = _webBrowser1.Document.GetElementById("newYear").InnerText;
            string webProjectId = _webBrowser1.Document.GetElementById("newProjectID").InnerText;
            string webVariantId = _webBrowser1.Document.GetElementById("newVariantID").InnerText;
            string webProdInfo4 = _webBrowser1.Document.GetElementById("newPROD_C_HW_PROD_INFO_4").InnerText;
            string webProdInfo5 = _webBrowser1.Document.GetElementById("newPROD_C_HW_PROD_INFO_5").InnerText;
            string webHwMagicCode = _webBrowser1.Document.GetElementById("newHW_Magic_Code").InnerText;
            
            // The year is compared with ==, which is string equality and also true when both sides
            // are null. The later fields use webX.Equals(prodX), which is false whenever the unit
            // value is null.
            if (webYear == prodYear)
            {
                HtmlElement       matchProductionYear = _webBrowser1.Document.GetElementById("Match_Production_Year");
                matchProductionYear.InnerText = "true";
                ChangeStyle(matchProductionYear, "green");
            }
            else
            {
                HtmlElement       matchProductionYear = _webBrowser1.Document.GetElementById("Match_Production_Year");
                // InnerText is set first because ChangeStyle wraps whatever text the element holds
                // at that moment.
                matchProductionYear.InnerText = "False";
                ChangeStyle(matchProductionYear, "red");
            }

            // This is an exact text comparison, not a numeric one. For example, a page value "3"
            // against a unit value "03" gives False and is shown in red.
            if (webMonth.Equals(prodMonth))
            {
                HtmlElement       matchProductionMonth = _webBrowser1.Document.GetElementById("Match_Production_Month");
                matchProductionMonth.InnerText = "True";
                ChangeStyle(matchProductionMonth, "green");
            }
            else
            {
                HtmlElement       matchProductionMonth = _webBrowser1.Document.GetElementById("Match_Production_Month");
                matchProductionMonth.InnerText = "False";
                ChangeStyle(matchProductionMonth, "red");
            }

            if (webDay.Equals(prodDay))
            {
                HtmlElement       matchProductionDay = _webBrowser1.Document.GetElementById("Match_Production_Day");
                matchProductionDay.InnerText = "True";
                ChangeStyle(matchProductionDay, "green");
            }
            else
            {
                HtmlElement       matchProductionDay = _webBrowser1.Document.GetElementById("Match_Production_Day");
                matchProductionDay.InnerText = "False";
                ChangeStyle(matchProductionDay, "red");
            }

            // The project id on the page is compared with info field 2, the value the unit holds
            // under PROD_C_HW_Prod_Info_2.
            if (webProjectId.Equals(prodInfo2))
            {
                HtmlElement       matchProductionProjectId =
                    _webBrowser1.Document.GetElementById("Match_Production_ProjectID");
                matchProductionProjectId.InnerText = "True";
                ChangeStyle(matchProductionProjectId, "green");
            }
            else
            {
                HtmlElement       matchProductionProjectId =
                    _webBrowser1.Document.GetElementById("Match_Production_ProjectID");
                matchProductionProjectId.InnerText = "False";
                ChangeStyle(matchProductionProjectId, "red");
            }

            // The variant id is compared with info field 3.
            if (webVariantId.Equals(prodInfo3))
            {
                HtmlElement       matchProductionVariantId =
                    _webBrowser1.Document.GetElementById("Match_Production_VariantID");
                matchProductionVariantId.InnerText = "True";
                ChangeStyle(matchProductionVariantId, "green");
            }
            else
            {
                HtmlElement       matchProductionVariantId =
                    _webBrowser1.Document.GetElementById("Match_Production_VariantID");
                matchProductionVariantId.InnerText = "False";
                ChangeStyle(matchProductionVariantId, "red");
            }

            // Info fields 4 and 5 are compared with the elements that carry their own names; the
            // unit values come from PROD_C_HW_Prod_Info_4 and _5.
            if (webProdInfo4.Equals(prodInfo4))
            {
                HtmlElement       matchProductionProdInfo4 =
                    _webBrowser1.Document.GetElementById("Match_Production_newPROD_C_HW_PROD_INFO_4");
                matchProductionProdInfo4.InnerText = "True";
                ChangeStyle(matchProductionProdInfo4, "green");
            }
            else
            {
                HtmlElement       matchProductionProdInfo4 =
                    _webBrowser1.Document.GetElementById("Match_Production_newPROD_C_HW_PROD_INFO_4");
                matchProductionProdInfo4.InnerText = "False";
                ChangeStyle(matchProductionProdInfo4, "red");
            }

            if (webProdInfo5.Equals(prodInfo5))
            {
                HtmlElement       matchProductionProdInfo5 =
                    _webBrowser1.Document.GetElementById("Match_Production_newPROD_C_HW_PROD_INFO_5");
                matchProductionProdInfo5.InnerText = "True";
                ChangeStyle(matchProductionProdInfo5, "green");
            }
            else
            {
                HtmlElement       matchProductionProdInfo5 =
                    _webBrowser1.Document.GetElementById("Match_Production_newPROD_C_HW_PROD_INFO_5");
                matchProductionProdInfo5.InnerText = "False";
                ChangeStyle(matchProductionProdInfo5, "red");
            }

            // The page's magic code element is compared with info field 6, the same pairing that
            // WriteProductionDataToController uses when writing.
            if (webHwMagicCode.Equals(prodInfo6))
            {
                HtmlElement       matchProductionHwMagicCode =
                    _webBrowser1.Document.GetElementById("Match_Production_newHW_Magic_Code");
                matchProductionHwMagicCode.InnerText = "True";
                ChangeStyle(matchProductionHwMagicCode, "green");
            }
            else
            {
                HtmlElement       matchProductionHwMagicCode =
                    _webBrowser1.Document.GetElementById("Match_Production_newHW_Magic_Code");
                matchProductionHwMagicCode.InnerText = "False";
                ChangeStyle(matchProductionHwMagicCode, "red");
            }
        }
        /// <summary>
        /// Writes the reviewed production values back to the unit, again only in application mode.
        /// Null fields, and empty dates, are skipped, so only values taken from the page are sent.
        /// </summary>
        internal static void WriteProductionDataToController(ProductionData _productionData)
        {
            ConnectionManager.ConnectionManagerStates status = ConnectionManager.GetConnectionStatus();
            if (status != ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
            {
                return;
            }
            // Each date part is converted with Double.Parse under the current culture, so "7" is
            // sent as 7.0. Text that does not parse, such as "x", throws; any fields written
            // before it stay written, and the later ones are not sent.
            if (!String.IsNullOrEmpty(_productionData.ProdYear))
            {
                 Variables.SafeWriteToEcu("PROD_M_Prod_Year", Double.Parse(_productionData.ProdYear));
             
            }

            if (!String.IsNullOrEmpty(_productionData.ProdMonth))
            {
                 Variables.SafeWriteToEcu("PROD_M_Prod_Month", Double.Parse(_productionData.ProdMonth));
            }

            if (!String.IsNullOrEmpty(_productionData.ProdDay))
            {
                 Variables.SafeWriteToEcu("PROD_M_Prod_Day", Double.Parse(_productionData.ProdDay));
            }

            // For the remaining fields a null check is enough, because both page readers set these
            // properties only after Int32.TryParse succeeded. A set value therefore always parses
            // as a double here; for example, "12" is written as 12.0.
            if (_productionData.ProjectId != null)
            {

                 Variables.SafeWriteToEcu("PROD_C_HW_Prod_Info_2", Double.Parse(_productionData.ProjectId));
            }

            if (_productionData.VariantId != null)
            {
                 Variables.SafeWriteToEcu("PROD_C_HW_Prod_Info_3", Double.Parse(_productionData.VariantId));
                
            }

            if (_productionData.ProdInfo4 != null)
            {
                 Variables.SafeWriteToEcu("PROD_C_HW_Prod_Info_4", Double.Parse(_productionData.ProdInfo4));
              
            }

            if (_productionData.ProdInfo5 != null)
            {
                 Variables.SafeWriteToEcu("PROD_C_HW_Prod_Info_5", Double.Parse(_productionData.ProdInfo5));
              
            }

            //MAGIC_CODE 
            if (_productionData.HwMagicCode != null)
            {
                 // The magic code is written to PROD_C_HW_Prod_Info_6, the variable
                 // FillComparisonValues reads for the same page cell.
                 Variables.SafeWriteToEcu("PROD_C_HW_Prod_Info_6", Double.Parse(_productionData.HwMagicCode));
             
            }
        }
        /// <summary>
        /// Builds a ProductionData from the displayed text of the new* elements, the text that
        /// LoadUserPage writes through InnerText. The date parts are copied without any check, so
        /// WriteProductionDataToController's Double.Parse is the only conversion they pass.
        /// </summary>
        internal static ProductionData GetProductionDataFromComparisonTable(WebBrowser _webBrowser1)
        {
            ProductionData productionData = new ProductionData
            {
                ProdDay = _webBrowser1.Document.GetElementById("newDay").InnerText,
                ProdMonth = _webBrowser1.Document.GetElementById("newMonth").InnerText,
                ProdYear = _webBrowser1.Document.GetElementById("newYear").InnerText
            };
            string projectId = _webBrowser1.Document.GetElementById("newProjectID").InnerText;
            {
                // The parsed number is thrown away; TryParse only serves as a test and the
                // original text is stored. A leading sign passes, so "-5" is kept, while a value
                // out of Int32 range such as "3000000000" fails and leaves the property null.
                Int32 _project;
                // Only text that parses as a whole number is kept; anything else leaves the
                // property null, so it is not written. For example, "12" is kept, while "AB" and
                // "" become null.
                if ((projectId.Length > 0) && Int32.TryParse(projectId, out _project))
                {
                    productionData.ProjectId = projectId;
                }
            }

            string variantId = _webBrowser1.Document.GetElementById("newVariantID").InnerText;
            {
                Int32 _variant;
                if ((variantId.Length > 0) && Int32.TryParse(variantId, out _variant))
                {
                    productionData.VariantId = variantId;
                }
            }

            string prodInfo4 = _webBrowser1.Document.GetElementById("newPROD_C_HW_PROD_INFO_4").InnerText;
            {
                Int32 _prodId;
                if ((prodInfo4.Length > 0) && Int32.TryParse(prodInfo4, out _prodId))
                {
                    productionData.ProdInfo4 = prodInfo4;
                }
            }

            string prodInfo5 = _webBrowser1.Document.GetElementById("newPROD_C_HW_PROD_INFO_5").InnerText;
            
            {
                // This uses the same whole-number test as the other fields; int and Int32 are the
                // same type.
                int _prodId;
                if ((prodInfo5.Length > 0) && int.TryParse(prodInfo5, out _prodId))
                {
                    productionData.ProdInfo5 = prodInfo5;
                }
            }

            string hwMagicCode = _webBrowser1.Document.GetElementById("newHW_Magic_Code").InnerText;
            {
                Int32 _prodId;
                if ((hwMagicCode.Length > 0) && Int32.TryParse(hwMagicCode, out _prodId))
                {
                    productionData.HwMagicCode = hwMagicCode;
                }
            }
            return productionData;
        }
        /// <summary>
        /// Builds the same ProductionData as GetProductionDataFromComparisonTable, but every field
        /// comes from the element's value attribute instead of its displayed text. The date parts
        /// are taken as they are, and the other fields only when they pass the Int32 test.
        /// </summary>
        internal static ProductionData GetProductionData(WebBrowser _webBrowser1)
        {
            ProductionData productionData = new ProductionData
            {
                ProdDay = _webBrowser1.Document.GetElementById("newDay").GetAttribute("value"),
                ProdMonth = _webBrowser1.Document.GetElementById("newMonth").GetAttribute("value"),
                ProdYear = _webBrowser1.Document.GetElementById("newYear").GetAttribute("value")
            };
            string projectId = _webBrowser1.Document.GetElementById("newProjectID").GetAttribute("value");
            {
                Int32 _project;
                // Here too, empty or non-numeric text leaves the property null and is not
                // written to the unit.
                if ((projectId.Length > 0) && Int32.TryParse(projectId, out _project))
                {
                    productionData.ProjectId = projectId;
                }
            }

            string variantId = _webBrowser1.Document.GetElementById("newVariantID").GetAttribute("value");
            {
                Int32 _variant;
                if ((variantId.Length > 0) && Int32.TryParse(variantId, out _variant))
                {
                    productionData.VariantId = variantId;
                }
            }

            string prodInfo4 = _webBrowser1.Document.GetElementById("newPROD_C_HW_PROD_INFO_4").GetAttribute("value");
            {
                Int32 _prodId;
                if ((prodInfo4.Length > 0) && Int32.TryParse(prodInfo4, out _prodId))
                {
                    productionData.ProdInfo4 = prodInfo4;
                }
            }

            string prodInfo5 = _webBrowser1.Document.GetElementById("newPROD_C_HW_PROD_INFO_5").GetAttribute("value");
            
            {
                int _prodId;
                if ((prodInfo5.Length > 0) && int.TryParse(prodInfo5, out _prodId))
                {
                    productionData.ProdInfo5 = prodInfo5;
                }
            }

            string hwMagicCode = _webBrowser1.Document.GetElementById("newHW_Magic_Code").GetAttribute("value");
            {
                Int32 _prodId;
                if ((hwMagicCode.Length > 0) && Int32.TryParse(hwMagicCode, out _prodId))
                {
                    productionData.HwMagicCode = hwMagicCode;
                }
            }
            return productionData;
        }
        /// <summary>
        /// Returns true only when, in each of six groups, at least one of its two elements
        /// (groupN_0 or groupN_1) reports checked. For example, if group1_0 and group1_1 both
        /// report "False", the result is false.
        /// </summary>
        internal static bool IsFormSubmitted(WebBrowser _webBrowser1)
        {
            HtmlElement equalDay = _webBrowser1.Document.GetElementById("group1_0");
            HtmlElement notEqualDay = _webBrowser1.Document.GetElementById("group1_1");
            HtmlElement equalMonth = _webBrowser1.Document.GetElementById("group2_0");
            HtmlElement notEqualMonth = _webBrowser1.Document.GetElementById("group2_1");
            HtmlElement equalYear = _webBrowser1.Document.GetElementById("group3_0");
            HtmlElement notEqualYear = _webBrowser1.Document.GetElementById("group3_1");
            HtmlElement equalProjectId = _webBrowser1.Document.GetElementById("group4_0");
            HtmlElement notEqualProjectId = _webBrowser1.Document.GetElementById("group4_1");
            HtmlElement equalVariantId = _webBrowser1.Document.GetElementById("group5_0");
            HtmlElement equalProdId = _webBrowser1.Document.GetElementById("group6_0");
            HtmlElement notEqualProdId = _webBrowser1.Document.GetElementById("group6_1");
            HtmlElement notEqualVariantId = _webBrowser1.Document.GetElementById("group5_1");

            // The result starts true, and every unanswered group sets it to false. No check
            // returns early, so all twelve elements are read on every call. A missing element, or
            // a checked value that Boolean.Parse cannot read as "True" or "False", throws even
            // when an earlier group has already failed.
            bool result = true;
            if (!Boolean.Parse(equalDay.GetAttribute("checked")) && !Boolean.Parse(notEqualDay.GetAttribute("checked")))
            {
                result = false;
            }

            if (!Boolean.Parse(equalMonth.GetAttribute("checked")) && !Boolean.Parse(notEqualMonth.GetAttribute("checked")))
            {
                result = false;
            }

            if (!Boolean.Parse(equalYear.GetAttribute("checked")) && !Boolean.Parse(notEqualYear.GetAttribute("checked")))
            {
                result = false;
            }

            if (!Boolean.Parse(equalProjectId.GetAttribute("checked")) && !Boolean.Parse(notEqualProjectId.GetAttribute("checked")))
            {
                result = false;
            }

            if (!Boolean.Parse(equalVariantId.GetAttribute("checked")) && !Boolean.Parse(notEqualVariantId.GetAttribute("checked")))
            {
                result = false;
            }

            if (!Boolean.Parse(equalProdId.GetAttribute("checked")) && !Boolean.Parse(notEqualProdId.GetAttribute("checked")))
            {
                result = false;
            }

            return result;
        }
        /// <summary>
        /// Fills the login form with three values from CryptoDb, the unit's hardware id and its
        /// hardware type, then clicks submitLogin. Each field is filled only if its element exists,
        /// but submitLogin must exist.
        /// </summary>
        internal static void LoadHomePage(WebBrowser _webBrowser1)
        {
            HtmlElement login = _webBrowser1.Document.GetElementById("username");
            if (login != null)
            {
                _webBrowser1.Document.GetElementById("username").SetAttribute("value", CryptoDb.GetString("licensingDatabaseUsername"));
            }
            
            HtmlElement password = _webBrowser1.Document.GetElementById("password");
            if (password != null)
            {
                _webBrowser1.Document.GetElementById("password").SetAttribute("value", CryptoDb.GetString("licensingDatabasePassword"));
            }

            HtmlElement serverAddress = _webBrowser1.Document.GetElementById("serverAddress");
            if (serverAddress != null)
            {
                _webBrowser1.Document.GetElementById("serverAddress").SetAttribute("value", CryptoDb.GetString("licensingDatabaseServer"));
            }

            HtmlElement hwId = _webBrowser1.Document.GetElementById("deviceID");
            if (hwId != null)
            {
                _webBrowser1.Document.GetElementById("deviceID").SetAttribute("value", Variables.GetHwIdLongString());
            }
            
            // Maps the hardware type code to the text the form gets: "1" to PE, "2" to BMS and "3"
            // to BCM. Any other code leaves the field empty. A null code throws at Equals.
            string hwType = Variables.GetStringValueFromDb("PROD_M_HW_Type", Variables.MemAddress.Eeprom);
            string hardwareType = "";
            if (hwType.Equals("1"))
                hardwareType = "PE";
            else if (hwType.Equals("2"))
                hardwareType = "BMS";
            else if (hwType.Equals("3"))
                hardwareType = "BCM";

            HtmlElement hardwareTypeElement = _webBrowser1.Document.GetElementById("hardwareType");
            if (hardwareTypeElement != null)
            {
                _webBrowser1.Document.GetElementById("hardwareType").SetAttribute("value", hardwareType);
            }

            // The click comes last so that all fields are filled before the page submits the form.
            _webBrowser1.Document.GetElementById("submitLogin").InvokeMember("click");
        }
        /// <summary>
        /// Fills the edit page with the unit's current values so the user can review and change
        /// them. The hardware id list is shown with dashes turned into spaces, so "AB-CD" becomes
        /// "AB CD". Each info field gets both its value and a description.
        /// </summary>
        internal static void LoadUserPage(WebBrowser _webBrowser1)
        {
            HtmlElement hwId = _webBrowser1.Document.GetElementById("hwIds");
            if (hwId != null)
            {
                _webBrowser1.Document.GetElementById("hwIds").InnerText = Variables.GetHwIdLongString().Replace("-", " ");
            }

            string prodYear = Variables.GetStringValueFromDb("PROD_M_Prod_Year", Variables.MemAddress.Eeprom);
            string prodMonth = Variables.GetStringValueFromDb("PROD_M_Prod_Month", Variables.MemAddress.Eeprom);
            string prodDay = Variables.GetStringValueFromDb("PROD_M_Prod_Day", Variables.MemAddress.Eeprom);
            string prodInfo2 = Variables.GetStringValueFromDb("PROD_C_HW_Prod_Info_2", 5000);
            string prodInfo3 = Variables.GetStringValueFromDb("PROD_C_HW_Prod_Info_3", 5000);
            string prodInfo4 = Variables.GetStringValueFromDb("PROD_C_HW_Prod_Info_4", 5000);
            string prodInfo5 = Variables.GetStringValueFromDb("PROD_C_HW_Prod_Info_5", 5000);
            string prodInfo6 = Variables.GetStringValueFromDb("PROD_C_HW_Prod_Info_6", 5000);

            // The description shown beside each info field is the variable's LongIdentifier,
            // looked up by name with "LoadUserPage" as the second argument. The lookup result is
            // used without a null check.
            string prodInfo2Long = Variables.GetVariableInstanceByName("PROD_C_HW_Prod_Info_2", "LoadUserPage").LongIdentifier;

            string prodInfo3Long = Variables.GetVariableInstanceByName("PROD_C_HW_Prod_Info_3", "LoadUserPage").LongIdentifier;

            string prodInfo4Long = Variables.GetVariableInstanceByName("PROD_C_HW_Prod_Info_4", "LoadUserPage").LongIdentifier;

            string prodInfo5Long = Variables.GetVariableInstanceByName("PROD_C_HW_Prod_Info_5", "LoadUserPage").LongIdentifier;

            string prodInfo6Long = Variables.GetVariableInstanceByName("PROD_C_HW_Prod_Info_6", "LoadUserPage").LongIdentifier;

            // The date parts go into the value attribute, which GetProductionData reads back. The
            // fields below are set as displayed text, which GetProductionDataFromComparisonTable
            // and FillComparisonValues read. The three date elements must exist whenever a value
            // was read.
            if (prodYear != null)
            {
                _webBrowser1.Document.GetElementById("newYear").SetAttribute("value", prodYear);
            }

            if (prodMonth != null)
            {
                _webBrowser1.Document.GetElementById("newMonth").SetAttribute("value", prodMonth);
            }
            if (prodDay != null)
            {
                _webBrowser1.Document.GetElementById("newDay").SetAttribute("value", prodDay);
            }

            // Each value and description is written only when its element exists and its value is
            // non-null, so a page that lacks some of these cells still loads the rest.
            HtmlElement prodInfo2Element = _webBrowser1.Document.GetElementById("newProjectID");
            if (prodInfo2Element != null && prodInfo2 != null)
            {
                _webBrowser1.Document.GetElementById("newProjectID").InnerText = prodInfo2;
            }

            HtmlElement prodInfo2DescriptionElement = _webBrowser1.Document.GetElementById("newProjectDescription");
            if (prodInfo2DescriptionElement != null && prodInfo2Long != null)
            {
                _webBrowser1.Document.GetElementById("newProjectDescription").InnerText = prodInfo2Long;
            }

            HtmlElement prodInfo3Element = _webBrowser1.Document.GetElementById("newVariantID");
            if (prodInfo3Element != null && prodInfo3 != null)
            {
                _webBrowser1.Document.GetElementById("newVariantID").InnerText = prodInfo3;
            }

            HtmlElement prodInfo3DescriptionElement = _webBrowser1.Document.GetElementById("newVariantDescription");
            if (prodInfo3DescriptionElement != null && prodInfo3Long != null)
            {
                _webBrowser1.Document.GetElementById("newVariantDescription").InnerText = prodInfo3Long;
            }

            HtmlElement prodInfo4Element = _webBrowser1.Document.GetElementById("newPROD_C_HW_PROD_INFO_4");
            if (prodInfo4Element != null && prodInfo4 != null)
            {
                _webBrowser1.Document.GetElementById("newPROD_C_HW_PROD_INFO_4").InnerText = prodInfo4;
            }

            HtmlElement prodInfo4DescriptionElement = _webBrowser1.Document.GetElementById("newPROD_C_HW_PROD_INFO_4Description");
            if (prodInfo4DescriptionElement != null && prodInfo4Long != null)
            {
                _webBrowser1.Document.GetElementById("newPROD_C_HW_PROD_INFO_4Description").InnerText = prodInfo4Long;
            }

            HtmlElement prodInfo5Element = _webBrowser1.Document.GetElementById("newPROD_C_HW_PROD_INFO_5");
            if (prodInfo5Element != null && prodInfo5 != null)
            {
                _webBrowser1.Document.GetElementById("newPROD_C_HW_PROD_INFO_5").InnerText = prodInfo5;
            }

            HtmlElement prodInfo5DescriptionElement = _webBrowser1.Document.GetElementById("newPROD_C_HW_PROD_INFO_5Description");
            if (prodInfo5DescriptionElement != null && prodInfo5Long != null)
            {
                _webBrowser1.Document.GetElementById("newPROD_C_HW_PROD_INFO_5Description").InnerText = prodInfo5Long;
            }

            HtmlElement prodInfo6Element = _webBrowser1.Document.GetElementById("newHW_Magic_Code");
            if (prodInfo6Element != null && prodInfo6 != null)
            {
                _webBrowser1.Document.GetElementById("newHW_Magic_Code").InnerText = prodInfo6;
            }

            // The magic code description closes the form. Like the others, it is written only when
            // both the element and the LongIdentifier are present.
            HtmlElement prodInfo6DescriptionElement = _webBrowser1.Document.GetElementById("newHW_Magic_CodeDescription");
            if (prodInfo6DescriptionElement != null && prodInfo6Long != null)
            {
                _webBrowser1.Document.GetElementById("newHW_Magic_CodeDescription").InnerText = prodInfo6Long;
            }
        }
    }
}
