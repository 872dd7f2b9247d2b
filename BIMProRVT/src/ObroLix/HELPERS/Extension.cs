/*
 * Classifies Revit piping elements and formats dates as text. Each classifier that takes an
 * Element checks the runtime type, forwards to the FabricationPart or FamilyInstance overload, and
 * returns false for any other element. FamilyInstance overloads mostly decode the fabrication
 * fitting-type code stored on the family through FamilyUtils.GetFitType, sometimes together with
 * name keywords. FabricationPart overloads lowercase the part's family name, descriptions, alias,
 * data range and product name and search them for keywords, often adding the part type from
 * FabPartUtils.GetFabPartType. The date helpers build unpadded date strings, and SheetExists
 * matches a spool assembly to a sheet by name.
 */
namespace ObroLix.HELPERS
{
    using Autodesk.Revit.DB;
    using FamilyUtils = ObroLix.HELPERS.Families.FamilyUtils;
    using System;
    using System.Linq;
    using ViewFrames_Revit.Views;
    using ViewUtils = ViewFrames_Revit.Views.ViewUtils;
    using BradeLia.Common.Enumerations;
    using BradeLia.Common;
    using Autodesk.Revit.UI;
    using BradeLia.Revit.FabricationParts;
    using BradeLia.Revit.Data;
    using BradeLia.Revit.Utilities;
    using Elements;

    internal static class Extension
    {

        /// <summary> FP version of DateTime.ToString </summary>
        /// <returns>A string containing the date in the form "yyyy-m-d" where
        /// "m" and "d" are month and Day respectively</returns>
        public static string FormatFPDate(this DateTime _Date, string format = "{0:0}")
        {
            // The same format is applied to day, month and year. With the default '{0:0}' a day of
            // 7 prints as '7', and with '{0:00}' it prints '07'. The year keeps all its digits
            // under either pattern, because custom numeric formats never cut integer digits.
            var tDay = string.Format(format, _Date.Day);
            var tMonth = string.Format(format, _Date.Month);
            var tYear = string.Format(format, _Date.Year);

            // Parts are joined year first with hyphens, so month 3 and day 7 under the default
            // format give a string ending in '-3-7'.
            return string.Format("{0}-{1}-{2}", tYear, tMonth, tDay);
        }

        /// <summary> FP version of DateTime.ToString </summary>
        /// <returns>A string containing the date in the form "yyyy-m-d hh:mm:ss" where
        /// "m" and "d" are month and Day respectively and h, m, and s
        /// are hours, minutes, and seconds respectively</returns>
        public static string FormatFPTimeStamp(this DateTime _Date)
        {
            // Every part uses plain ToString, so nothing is zero-padded. DateTime.Hour runs from 0
            // to 23, and 9 h 5 min 3 s renders as '9:5:3'.
            var tDay = _Date.Day.ToString();
            var tMonth = _Date.Month.ToString();
            var tYear = _Date.Year.ToString();
            var tHour = _Date.Hour.ToString();
            var tMinute = _Date.Minute.ToString();
            var tSecond = _Date.Second.ToString();
            var tTimeStamp = string.Format("{0}:{1}:{2}", tHour, tMinute, tSecond);

            // The time part follows the date after a single space, giving year-month-day h:m:s
            // with no padding in either half.
            return string.Format("{0}-{1}-{2} {3}", tYear, tMonth, tDay, tTimeStamp);
        }

        /// <summary> FP version of DateTime.ToString </summary>
        /// <returns>A string containing the date in the form "m/d/yyyy" where
        /// "m" and "d" are month and Day respectively</returns>
        public static string FormatUS(this DateTime _Date)
        {
            var tDay = _Date.Day.ToString();
            var tMonth = _Date.Month.ToString();
            var tYear = _Date.Year.ToString();

            // Month comes first, then day, then year, all unpadded, so month 3 and day 7 give
            // '3/7/' followed by the year.
            return string.Format("{0}/{1}/{2}", tMonth, tDay, tYear);
        }

        /// <summary>
        /// Returns true if the family is a coupling type
        /// </summary>
        public static bool IsCoupling(this FamilyInstance _Fam)
        {
            // The fitting-type code is read from the Family itself, not from the instance or its
            // symbol, so every instance of one family gets the same answer. FamilyUtils.GetFitType
            // turns the integer into a FITTYPE value.
            var tFitTypeBip = BuiltInParameter.FABRICATION_PART_FITTING_TYPE;
            var tFitTypeParam = _Fam.Symbol.Family.get_Parameter(tFitTypeBip);
            var tFitType = tFitTypeParam.AsInteger();

            if (FamilyUtils.GetFitType(tFitType) == FITTYPE.FP_Coupling)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true if the part is a coupling
        /// </summary>
        public static bool IsCoupling(this FabricationPart _FabPart)
        {
            // The part's type element is fetched by its type id and cast with 'as', so that its
            // FamilyName can join the keyword tests below.
            var tSymbolId = _FabPart.GetTypeId();
            var tDoc = _FabPart.Document;
            var tSymbol = tDoc.GetElement(tSymbolId);
            var tFabPartSymbol = tSymbol as FabricationPartType;

            // GetFabPartType is evaluated before any keyword test, so it runs even when the family
            // name alone would decide the result.
            FpFabricationPartType tFabPartType = BradeLia.Revit.Utilities.FabPartUtils.GetFabPartType(_FabPart);

            // Each text test is a lowercase substring search for 'coup', so 'Coupling' or
            // 'COUPLER' in any of these fields is enough. The || chain stops at the first match,
            // starting with the family name.
            if (tFabPartSymbol.FamilyName.ToLower().Contains("coup") ||
                tFabPartType == FpFabricationPartType.Coupling ||
                _FabPart.ProductLongDescription.ToLower().Contains("coup") ||
                _FabPart.ProductShortDescription.ToLower().Contains("coup") ||
                _FabPart.Alias.ToLower().Contains("coup") ||
                _FabPart.ProductDataRange.ToLower().Contains("coup") ||
                _FabPart.ProductName.ToLower().Contains("coup"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true if the element is equipment
        /// </summary>
        public static bool IsEquipment(this Element _Elt)
        {

            // The Revit element type is classified first and passed into GetFormType, and
            // FormTypes.IsEquipment then judges the resulting form type. No keyword tests are
            // involved.
            RevitElementType tRevitElementType = BIMProElement_Revit.GetRevitElementType(_Elt);
            var tFormType = ElementUtils.GetFormType(_Elt, tRevitElementType, false);

            if (FormTypes.IsEquipment(tFormType))
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Returns true if the element is a flange
        /// </summary>
        public static bool IsFlange(this Element _Elt)
        {
            var tIsFlange = false;

            // FabricationPart is tested before FamilyInstance. Because the pattern variable has
            // the derived static type, the call binds to the more specific overload rather than
            // back to this one.
            if (_Elt is FabricationPart tFabPart)
            {
                tIsFlange = tFabPart.IsFlange();
            }
            else if (_Elt is FamilyInstance tFamInst)
            {
                tIsFlange = tFamInst.IsFlange();
            }
            else
            {
                tIsFlange = false;
            }

            return tIsFlange;
        }
        /// <summary>
        /// Returns true if the family is a flange type
        /// </summary>
        public static bool IsFlange(this FamilyInstance _FamInst)
        {
            // Only the fitting-type code decides here. A FamilyInstance counts as a flange exactly
            // when its family's code maps to FITTYPE.FIT_Flange, whatever its names say.
            var tFitTypeBip = BuiltInParameter.FABRICATION_PART_FITTING_TYPE;
            var tFitTypeParam = _FamInst.Symbol.Family.get_Parameter(tFitTypeBip);
            var tFitType = tFitTypeParam.AsInteger();

            if (FamilyUtils.GetFitType(tFitType) == FITTYPE.FIT_Flange)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true if the part is a flange
        /// </summary>
        public static bool IsFlange(this FabricationPart _FabPart)
        {
            var tSymbolId = _FabPart.GetTypeId();
            var tDoc = _FabPart.Document;
            var tSymbol = tDoc.GetElement(tSymbolId);
            var tFabPartSymbol = tSymbol as FabricationPartType;

            FpFabricationPartType tFabPartType = BradeLia.Revit.Utilities.FabPartUtils.GetFabPartType(_FabPart);

            // The part counts as a flange if its part type is Flange, or if 'flange' appears in
            // the family name, install type, data range, descriptions or product name. The alias
            // is searched only for 'fsl', not for 'flange'.
            if (tFabPartSymbol.FamilyName.ToLower().Contains("flange") ||
                tFabPartType == FpFabricationPartType.Flange ||
                _FabPart.ProductInstallType.ToLower().Contains("flange") ||
                _FabPart.ProductDataRange.ToLower().Contains("flange") ||
                _FabPart.ProductLongDescription.ToLower().Contains("flange") ||
                _FabPart.ProductShortDescription.ToLower().Contains("flange") ||
                _FabPart.ProductName.ToLower().Contains("flange") ||
                _FabPart.Alias.ToLower().Contains("fsl"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true if the element is an O-let or half coupling
        /// </summary>
        public static bool IsOLetOrHalfCoupling(this Element _Elt)
        {
            var tIsOLetCoup = false;

            // Dispatch follows the same type order and overload binding as IsFlange(Element).
            if (_Elt is FabricationPart tFabPart)
            {
                tIsOLetCoup = tFabPart.IsOLetOrHalfCoupling();
            }
            else if (_Elt is FamilyInstance tFamInst)
            {
                tIsOLetCoup = tFamInst.IsOLetOrHalfCoupling();
            }
            else
            {
                tIsOLetCoup = false;
            }

            return tIsOLetCoup;
        }

        /// <summary>
        /// Returns true if the part is an O-let or half coupling
        /// </summary>
        public static bool IsOLetOrHalfCoupling(this FabricationPart _FabPart)
        {
            var tSymbolId = _FabPart.GetTypeId();
            var tDoc = _FabPart.Document;
            var tSymbol = tDoc.GetElement(tSymbolId);
            var tIsOLetCoup = false;
            // The family name comes from GetFabPartFamilyName and is lowercased once. 'anvilets -
            // 3000' is tested only against this name.
            var tFamName = _FabPart.GetFabPartFamilyName().ToLower();

            tIsOLetCoup = tFamName.Contains("o-let") ||
                          tFamName.Contains("olet") ||
                          tFamName.Contains("tol") ||
                          tFamName.Contains("wol") ||
                          tFamName.Contains("anvilets - 3000");

            // The other five text fields are read only when the family name gave no match, and
            // each is searched for the same four keys.
            if (!tIsOLetCoup)
            {
                var tShortDesc = _FabPart.ProductShortDescription.ToLower();
                var tLongDesc = _FabPart.ProductLongDescription.ToLower();
                var tAlias = _FabPart.Alias.ToLower();
                var tProdDataRange = _FabPart.ProductDataRange.ToLower();
                var tProdName = _FabPart.ProductName.ToLower();

                tIsOLetCoup = tLongDesc.Contains("o-let") ||
                              tLongDesc.Contains("olet") ||
                              tLongDesc.Contains("tol") ||
                              tLongDesc.Contains("wol") ||

                              tShortDesc.Contains("o-let") ||
                              tShortDesc.Contains("olet") ||
                              tShortDesc.Contains("tol") ||
                              tShortDesc.Contains("wol") ||

                              tAlias.Contains("o-let") ||
                              tAlias.Contains("olet") ||
                              tAlias.Contains("tol") ||
                              tAlias.Contains("wol") ||

                              tProdDataRange.Contains("o-let") ||
                              tProdDataRange.Contains("olet") ||
                              tProdDataRange.Contains("tol") ||
                              tProdDataRange.Contains("wol") ||
                              tProdName.Contains("o-let") ||
                              tProdName.Contains("olet") ||
                              tProdName.Contains("tol") ||
                              tProdName.Contains("wol");

            }
            // This check runs last and can only turn the result on. A family name holding both
            // 'coup' and 'half', such as 'Half Coupling', yields true even when every keyword test
            // failed.
            if (tFamName.Contains("coup") && tFamName.Contains("half"))
            {
                // This is not really an o-let - valve , but it is a half coupling.
                // PipeMetalWeldoletStub.rfa "Pipe Style Weldolet Station Drain Build"
                tIsOLetCoup = true;
            }

            return tIsOLetCoup;
        }

        /// <summary>
        /// Returns true if the family is an o-let or half coupling
        /// </summary>
        public static bool IsOLetOrHalfCoupling(this FamilyInstance _FamInst)
        {
            var tIsOLetOrHalf = false;
            // The instance, symbol and family names are each lowercased once and searched for six
            // keys. These are the FabricationPart keys plus 'anvil fs'.
            var tInstNameLower = _FamInst.Name.ToLower();
            var tSymblNameLower = _FamInst.Symbol.Name.ToLower();
            var tFamSymblNameLower = _FamInst.Symbol.FamilyName.ToLower();
            var tFamNameLower = _FamInst.Symbol.FamilyName.ToLower();

            if (tInstNameLower.Contains("o-let") ||
                tInstNameLower.Contains("olet") ||
                tInstNameLower.Contains("tol") ||
                tInstNameLower.Contains("wol") ||
                tInstNameLower.Contains("anvil fs") ||
                tInstNameLower.Contains("anvilets - 3000") ||

                tSymblNameLower.Contains("o-let") ||
                tSymblNameLower.Contains("olet") ||
                tSymblNameLower.Contains("tol") ||
                tSymblNameLower.Contains("wol") ||
                tSymblNameLower.Contains("anvil fs") ||
                tSymblNameLower.Contains("anvilets - 3000") ||

                tFamSymblNameLower.Contains("o-let") ||
                tFamSymblNameLower.Contains("olet") ||
                tFamSymblNameLower.Contains("tol") ||
                tFamSymblNameLower.Contains("wol") ||
                tFamSymblNameLower.Contains("anvil fs") ||
                tFamSymblNameLower.Contains("anvilets - 3000") ||

                tFamNameLower.Contains("o-let") ||
                tFamNameLower.Contains("olet") ||
                tFamNameLower.Contains("tol") ||
                tFamNameLower.Contains("wol") ||
                tFamNameLower.Contains("anvil fs") ||
                tFamNameLower.Contains("anvilets - 3000"))
            {
                tIsOLetOrHalf = true;
            }
            else if (tFamNameLower.Contains("coup") && tFamNameLower.Contains("half"))
            {
                // This is not really an o-let - valve , but it is a half coupling.
                // PipeMetalWeldoletStub.rfa "Pipe Style Weldolet Station Drain Build"
                tIsOLetOrHalf = true;
            }

            // The fitting-type code is read even when a name has already matched. FP_OLetAdjust or
            // FP_OLetPerp can set the result to true, but nothing here sets it back to false, so a
            // name match always stands.
            var tFitTypeBip = BuiltInParameter.FABRICATION_PART_FITTING_TYPE;
            var tFitTypeParam = _FamInst.Symbol.Family.get_Parameter(tFitTypeBip);
            var tFitType = tFitTypeParam.AsInteger();
            var tFt = FamilyUtils.GetFitType(tFitType);

            if (tFt == FITTYPE.FP_OLetAdjust ||
                tFt == FITTYPE.FP_OLetPerp)
            {
                tIsOLetOrHalf = true;
            }

            return tIsOLetOrHalf;
        }

        /// <summary>
        /// Returns true if the element is a valve
        /// </summary>
        public static bool IsValve(this Element _Elt)
        {
            var tIsValve = false;

            // Unlike the flange and o-let dispatchers, this one tests FamilyInstance first. The
            // two types are distinct classes, so the order does not change the result.
            if (_Elt is FamilyInstance tFamInst)
            {
                tIsValve = tFamInst.IsValve();
            }
            else if (_Elt is FabricationPart tFabPart)
            {
                tIsValve = tFabPart.IsValve();
            }
            else
            {
                tIsValve = false;
            }

            return tIsValve;
        }
        
        /// <summary>
        /// Returns true if the family is a valve type
        /// </summary>
        public static bool IsValve(this FamilyInstance _FamInst)
        {
            var tFitTypeBip = BuiltInParameter.FABRICATION_PART_FITTING_TYPE;
            var tFitTypeParam = _FamInst.Symbol.Family.get_Parameter(tFitTypeBip);
            var tFitType = tFitTypeParam.AsInteger();
            var tFamNameLower = _FamInst.Symbol.FamilyName.ToLower();

            // Either signal is enough: the family's code mapping to FP_Valve, or 'valve' anywhere
            // in the lowercased family name.
            if (FamilyUtils.GetFitType(tFitType) == FITTYPE.FP_Valve ||
                tFamNameLower.Contains("valve"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true if the part is a valve type
        /// </summary>
        public static bool IsValve(this FabricationPart _FabPart)
        {
            var tSymbolId = _FabPart.GetTypeId();
            var tDoc = _FabPart.Document;
            var tSymbol = tDoc.GetElement(tSymbolId);
            var tFabPartSymbol = tSymbol as FabricationPartType;

            FpFabricationPartType tFabPartType = BradeLia.Revit.Utilities.FabPartUtils.GetFabPartType(_FabPart);

            // Only the family name and the part type are consulted here; the descriptions, alias
            // and product name are not searched. The part type may be the generic Valve value or
            // any listed subtype, such as Valve_Ball or Valve_Gate.
            if (tFabPartSymbol.FamilyName.ToLower().Contains("valve") ||
                tFabPartType == FpFabricationPartType.Valve ||
                tFabPartType == FpFabricationPartType.Valve_Ball ||
                tFabPartType == FpFabricationPartType.Valve_Butterfly ||
                tFabPartType == FpFabricationPartType.Valve_Check ||
                tFabPartType == FpFabricationPartType.Valve_Clapper ||
                tFabPartType == FpFabricationPartType.Valve_Diaphragm ||
                tFabPartType == FpFabricationPartType.Valve_Disc ||
                tFabPartType == FpFabricationPartType.Valve_Gate ||
                tFabPartType == FpFabricationPartType.Valve_Globe ||
                tFabPartType == FpFabricationPartType.Valve_Knife ||
                tFabPartType == FpFabricationPartType.Valve_Needle ||
                tFabPartType == FpFabricationPartType.Valve_Pinch ||
                tFabPartType == FpFabricationPartType.Valve_Piston ||
                tFabPartType == FpFabricationPartType.Valve_Plug ||
                tFabPartType == FpFabricationPartType.Valve_Poppet ||
                tFabPartType == FpFabricationPartType.Valve_Pressure_Reducing ||
                tFabPartType == FpFabricationPartType.Valve_Spool ||
                tFabPartType == FpFabricationPartType.Valve_Thermal_Expansion)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true if the element is a weld or joint
        /// </summary>
        public static bool IsWeldOrJoint(this Element _Elt)
        {
            var tIsWeldOrJt = false;

            // Dispatch order matches IsValve(Element), with FamilyInstance tested first.
            if (_Elt is FamilyInstance tFamInst)
            {
                tIsWeldOrJt = tFamInst.IsWeldOrJoint();
            }
            else if (_Elt is FabricationPart tFabPart)
            {
                tIsWeldOrJt = tFabPart.IsWeldOrJoint();
            }
            else
            {
                tIsWeldOrJt = false;
            }

            return tIsWeldOrJt;
        }

        /// <summary>
        /// Returns true if the family is a shop weld, field weld, joint, or gap
        /// </summary>
        public static bool IsWeldOrJoint(this FamilyInstance _FamInst)
        {
            // These are 90% true in valdalor. Not all installs however.
            return _FamInst.Symbol.FamilyName.ToLower().Contains("weld gap") ||
                                 _FamInst.Symbol.FamilyName.ToLower().Contains("shop weld") ||
                                 _FamInst.Symbol.FamilyName.ToLower().Contains("field weld") ||
                                 _FamInst.Symbol.FamilyName.ToLower().Contains("screw set") ||
                                 _FamInst.Symbol.FamilyName.ToLower().Contains("cap screw") ||
                                 _FamInst.Symbol.FamilyName.ToLower().Contains("grind weld") ||
                                 _FamInst.Symbol.FamilyName.ToLower().Contains("joint");
        }

        /// <summary>
        /// Returns true if the element is a shop weld, field weld, joint, or gap
        /// </summary>
        public static bool IsWeldOrJoint(this FabricationPart _FabPart)
        {
            // The keyword tests run on the lowercased family name. The exception is 'Sch 40 Weld',
            // which must equal the original name exactly, case included.
            var tFamName = _FabPart.GetFabPartFamilyName();

            // This is 90% true in valdalor
            var tIsWeldOrJoint = tFamName.ToLower().Contains("joint") ||
                                 tFamName.ToLower().Contains("shop weld") ||
                                 tFamName.ToLower().Contains("field weld") ||
                                 tFamName.ToLower().Contains("weld gap") ||
                                 tFamName.ToLower().Contains("screw set") ||
                                 tFamName.ToLower().Contains("cap screw") ||
                                 tFamName == "Sch 40 Weld";

            // These fallback fields are read only when the family name gave no match. They look
            // for the shop weld, field weld and weld gap keys, but not for 'screw set' or 'cap
            // screw'. 'joint' is sought only in the long description, data range and product name.
            if (!tIsWeldOrJoint)
            {
                var tShortDesc = _FabPart.ProductShortDescription.ToLower();
                var tLongDesc = _FabPart.ProductLongDescription.ToLower();
                var tAlias = _FabPart.Alias.ToLower();
                var tProdDataRange = _FabPart.ProductDataRange.ToLower();

                // This code contiued to check other properties that may identify a weld or joint
                tIsWeldOrJoint = tLongDesc.Contains("shop weld") ||
                                 tLongDesc.Contains("field weld") ||
                                 tShortDesc.Contains("shop weld") ||
                                 tShortDesc.Contains("field weld") ||
                                 tAlias.Contains("shop weld") ||
                                 tAlias.Contains("field weld") ||
                                 tLongDesc.Contains("weld gap") ||
                                 tShortDesc.Contains("weld gap") ||
                                 tAlias.Contains("weld gap") ||
                                 tLongDesc.Contains("joint") ||
                                 tProdDataRange.Contains("joint") ||
                                 _FabPart.ProductName.ToLower().Contains("joint");
            }

            return tIsWeldOrJoint;
        }

        /// <summary>
        /// This function checks if a given spool assembly has a corresponding sheet view or not based on its name.
        /// </summary>
        /// <param name="_Spool">Spool assembly instance</param>
        /// <param name="_Doc">Document instance</param>
        /// <returns>True if spool has sheet or false if spool sheet doesn’t exist.</returns>
        public static bool SheetExists(this AssemblyInstance _Spool, Document _Doc)
        {
            // Every view in the document is scanned, and only ViewSheet instances are kept. A
            // sheet matches when its Name, trimmed and lowercased, equals the spool's Name treated
            // the same way, so ' SP-01' and 'sp-01 ' match. The sheet number is not compared.
            var tCount = ViewUtils.GetAllViews(_Doc).FindAll(_View => _View is ViewSheet &&
                                        _View.Name.Trim().ToLower().Equals(_Spool.Name.Trim().ToLower())).Count;

            // Any count above zero returns true, including several sheets that share the name.
            return (tCount > 0);
        }
    }
}
