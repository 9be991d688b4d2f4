/*
 * Decides whether a Vault entity passes configured filter rules. EntityMatchesConditions keeps the
 * checked ConditionRules for the entity's class, reads their property values in one
 * PropertyMaster.GetPropVals call, and evaluates each value through ConditionRuleIsOk, which
 * dispatches on the rule's data type to a string, numeric, boolean or date comparison.
 * EntityMatchesCategory compares the entity's category id with the category rules of its class,
 * and EntityMatchesConditionsAndCategory requires both checks to pass. Both checks treat a null
 * entity or an empty rule list as a match, and conversion errors in a comparison are rethrown with
 * the method name and rule description.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Ixsato.EVVETIA.Common4VLT.ConfigControls;
using Ixsato.EVVETIA.Common4VLT.Properties;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;

namespace Ixsato.EVVETIA.Common4VLT
{
    /// <summary>
    /// Holds no state; every member is static and takes the connection and rules as arguments.
    /// </summary>
    public class ConditionMaster
    {
        /// <summary>Checks if the provided entity matches the provided conditions</summary>
        /// <param name="iEntity">The entity object from the vault</param>
        /// <param name="atLeastOne">if true the conditions are combined with logical OR</param>
        public static bool EntityMatchesConditions (Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection vltCn, IEntity iEntity, List<ConditionRule> conditionsRuleConfig, bool atLeastOne = false)
        {
            // No entity or no rules means no restriction; a null list would throw on Count.
            if (iEntity == null || conditionsRuleConfig.Count == 0) { return true; }

            Enums.ClassIds ceClsId = Enums.ParseClassId(iEntity.EntityClass.ServerId);
            // Rules for other entity classes and unchecked rules are ignored; if none remain the
            // entity matches.
            var conditionsRuleConfigRelevant = conditionsRuleConfig.Where(e => e.EntityClassId == ceClsId && e.Checked).ToList();
            if (conditionsRuleConfigRelevant.Count == 0) { return true; }
            // Values come back in rule order, so propVals[i] belongs to rule i; an array of nulls
            // sized like the rule list is passed as the last argument.
            object[] propVals = PropertyMaster.GetPropVals(vltCn, iEntity, conditionsRuleConfigRelevant.Select(e => e.DisplayName).ToArray(), new object[conditionsRuleConfigRelevant.Count]);
            // Stops at the first deciding rule: with rules A passing and B failing, AND mode
            // returns false at B and OR mode returns true at A.
            for (int i = 0; i < conditionsRuleConfigRelevant.Count; i++)
            {
                bool conditionOk = ConditionRuleIsOk(conditionsRuleConfigRelevant[i], propVals[i]);
                if (atLeastOne & conditionOk) { return true; }
                if (!atLeastOne && !conditionOk) { return false; }
            }
            // Reached only when no rule decided early: in OR mode no rule passed, in AND mode no
            // rule failed.
            if (atLeastOne) { return false; }
            return true;
        }

        /// <summary>
        /// True when the entity's category id equals that of any rule for the same class; unlike
        /// the condition check, a non-empty list with no rule for this class gives false.
        /// </summary>
        public static bool EntityMatchesCategory(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection vltCn, IEntity iEntity, List<CategoryRule> categoryRulesConfig)
        {
            if (iEntity == null || categoryRulesConfig.Count == 0) { return true; }

            Enums.ClassIds ceClsId = Enums.ParseClassId(iEntity.EntityClass.ServerId);
            // Placeholder; each handled class overwrites it before the comparison.
            long catId = -1;
            switch (ceClsId)
            {
                case Enums.ClassIds.FILE:
                    var file = iEntity as FileIteration;
                    catId = file.Category.ID;
                    break;
                case Enums.ClassIds.ITEM:
                    var item = iEntity as ItemRevision;
                    catId = item.Category.ID;
                    break;
                case Enums.ClassIds.FLDR:
                    var folder = iEntity as Folder;
                    catId = folder.Category.ID;
                    break;
                case Enums.ClassIds.CUSTENT:
                    var cuEnt = iEntity as CustomObject;
                    catId = cuEnt.Category.ID;
                    break;
                // Entity classes without a category case pass without any check.
                default:
                    return true;
            }
            return categoryRulesConfig.Any(e => e.EntityClassId == ceClsId && e.CategoryId == catId);
        }

        /// <summary>
        /// Category rules are evaluated only if the conditions pass, since &amp;&amp;
        /// short-circuits.
        /// </summary>
        public static bool EntityMatchesConditionsAndCategory(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection vltCn, IEntity iEntity, List<ConditionRule> conditionsRuleConfig, List<CategoryRule> categoryRulesConfig, bool atLeastOne = false)
        {
            return EntityMatchesConditions(vltCn, iEntity, conditionsRuleConfig, atLeastOne) && EntityMatchesCategory(vltCn, iEntity, categoryRulesConfig);
        }

        private static bool ConditionRuleIsOk(ConditionRule conditionRule, object valueOnServer)
        {
            bool ruleIsOk = false;
            // A missing property value on the server fails every rule except the string rules,
            // which read it as empty text, so IsEmpty, NotContains and IsNotEqual hold for it.
            if (valueOnServer == null && conditionRule.DataType != nameof(PropertyDefinition.PropertyDataType.String)) { return ruleIsOk; }
            // A data type name other than the four handled cases leaves the result false.
            switch (conditionRule.DataType.ParseEnum<PropertyDefinition.PropertyDataType>())
            {
                case PropertyDefinition.PropertyDataType.String:
                    ruleIsOk = ConditionIsOk_String(conditionRule, valueOnServer);
                    break;
                case PropertyDefinition.PropertyDataType.Numeric:
                    ruleIsOk = ConditionIsOk_Double(conditionRule, valueOnServer);
                    break;
                case PropertyDefinition.PropertyDataType.Boolean:
                    ruleIsOk = ConditionIsOk_Bool(conditionRule, valueOnServer);
                    break;
                case PropertyDefinition.PropertyDataType.DateTime:
                    ruleIsOk = ConditionIsOk_DateTime(conditionRule, valueOnServer);
                    break;
            }
            return ruleIsOk;
        }

        /// <summary>
        /// Only the Is condition is handled; any other condition gives false. Is passes when the
        /// rule and server values are equal, for example rule "True" with server true passes and
        /// rule "False" with server true fails.
        /// </summary>
        private static bool ConditionIsOk_Bool(ConditionRule e, object valueOnServer)
        {
            bool returnValue = false;
            try
            {
                var Condition = e.Condition.ParseEnum<Enums.BOL_Condition>();
                // Convert.ToBoolean parses the text "True" or "False" in any case; other text
                // throws and is rethrown by the catch below with the rule description.
                bool ruleValue = Convert.ToBoolean(e.Value);
                bool serverValue = Convert.ToBoolean(valueOnServer);
                switch (Condition)
                {
                    case Enums.BOL_Condition.Is:
                        if (ruleValue && serverValue != false) { returnValue = true; }
                        else if (ruleValue == false && serverValue == false) { returnValue = true; }
                        break;
                }
                return returnValue;
            }
            catch (Exception exc)
            {
                throw new Exception(MethodBase.GetCurrentMethod().Name + Resources.For + e.ToInfo() + Resources.Error + exc.Message);
            }
        }

        private static bool ConditionIsOk_DateTime(ConditionRule e, object valueOnServer)
        {
            bool returnValue = false;
            try
            {
                var Condition = e.Condition.ParseEnum<Enums.DT_Condition>();
                // The rule text is lowered and then parsed by Convert.ToDateTime using the current
                // culture, so the accepted formats depend on the machine's settings.
                DateTime ruleValue = Convert.ToDateTime(e.Value.ToLower());
                DateTime serverValue = Convert.ToDateTime(valueOnServer);
                switch (Condition)
                {
                    case Enums.DT_Condition.Is:
                        // Equality compares the full timestamp, so a date-only rule value (read as
                        // midnight) equals only a server value at exactly midnight.
                        if (serverValue.Equals(ruleValue)) { returnValue = true; }
                        break;
                    case Enums.DT_Condition.IsNot:
                        if (!serverValue.Equals(ruleValue)) { returnValue = true; }
                        break;
                    case Enums.DT_Condition.IsGreaterThan:
                        if (serverValue > ruleValue) { returnValue = true; }
                        break;
                    case Enums.DT_Condition.IsLessThan:
                        if (serverValue < ruleValue) { returnValue = true; }
                        break;
                    case Enums.DT_Condition.IsGreaterThanOrEqualTo:
                        if (serverValue >= ruleValue) { returnValue = true; }
                        break;
                    case Enums.DT_Condition.IsLessThanOrEqualTo:
                        if (serverValue <= ruleValue) { returnValue = true; }
                        break;
                }
                return returnValue;
            }
            catch (Exception exc)
            {
                throw new Exception(MethodBase.GetCurrentMethod().Name + Resources.For + e.ToInfo() + Resources.Error + exc.Message);
            }
        }

        private static bool ConditionIsOk_Double(ConditionRule e, object valueOnServer)
        {
            bool returnValue = false;
            try
            {
                var Condition = e.Condition.ParseEnum<Enums.NRC_Condition>();
                // Commas become dots before an invariant parse, so "3,5" and "3.5" both read as
                // 3.5; a value with a thousands separator such as "1,234.5" becomes "1.234.5",
                // fails to parse and is rethrown.
                double serverValue = Convert.ToDouble(valueOnServer.ToString().Replace(',', '.'), CultureInfo.InvariantCulture);
                double ruleValue = Convert.ToDouble(e.Value.Replace(',', '.'), CultureInfo.InvariantCulture);                
                switch (Condition)
                {
                    case Enums.NRC_Condition.Equal:
                        // Exact double comparison; values that differ only by rounding are not
                        // equal.
                        if (serverValue.Equals(ruleValue)) { returnValue = true; }
                        break;
                    case Enums.NRC_Condition.NotEqual:
                        if (!serverValue.Equals(ruleValue)) { returnValue = true; }
                        break;
                    case Enums.NRC_Condition.GreaterThan:
                        if (serverValue > ruleValue) { returnValue = true; }
                        break;
                    case Enums.NRC_Condition.LowerThan:
                        if (serverValue < ruleValue) { returnValue = true; }
                        break;
                    case Enums.NRC_Condition.GreaterEqual:
                        if (serverValue >= ruleValue) { returnValue = true; }
                        break;
                    case Enums.NRC_Condition.LowerEqual:
                        if (serverValue <= ruleValue) { returnValue = true; }
                        break;
                }
                return returnValue;
            }
            catch (Exception exc)
            {
                throw new Exception(MethodBase.GetCurrentMethod().Name + Resources.For + e.ToInfo() + Resources.Error + exc.Message);
            }
        }

        /// <summary>
        /// Both sides are uppercased so every test ignores case; a null server value becomes an
        /// empty string, for example server "Bracket-01" with rule Start "brack" passes.
        /// </summary>
        private static bool ConditionIsOk_String(ConditionRule e, object valueOnServer)
        {
            bool returnValue = false;
            try
            {
                var Condition = e.Condition.ParseEnum<Enums.STR_Condition>();
                string ruleValue = e.Value.ToUpper();
                string serverValue = Convert.ToString(valueOnServer).ToUpper();                
                switch (Condition)
                {
                    case Enums.STR_Condition.Contains:
                        // An empty rule value is contained in every string, so Contains with an
                        // empty rule passes and NotContains fails for any server value.
                        if (serverValue.Contains(ruleValue)) { returnValue = true; }
                        break;
                    case Enums.STR_Condition.NotContains:
                        if (!serverValue.Contains(ruleValue)) { returnValue = true; }
                        break;
                    case Enums.STR_Condition.Start:
                        if (serverValue.StartsWith(ruleValue)) { returnValue = true; }
                        break;
                    case Enums.STR_Condition.NotStart:
                        if (!serverValue.StartsWith(ruleValue)) { returnValue = true; }
                        break;
                    case Enums.STR_Condition.End:
                        if (serverValue.EndsWith(ruleValue)) { returnValue = true; }
                        break;
                    case Enums.STR_Condition.NotEnd:
                        if (!serverValue.EndsWith(ruleValue)) { returnValue = true; }
                        break;
                    case Enums.STR_Condition.IsEmpty:
                        // A value of only spaces also counts as empty.
                        if (string.IsNullOrWhiteSpace(serverValue)) { returnValue = true; }
                        break;
                    case Enums.STR_Condition.NotEmpty:
                        if (!string.IsNullOrWhiteSpace(serverValue)) { returnValue = true; }
                        break;
                    case Enums.STR_Condition.IsEqual:
                        if (serverValue.Equals(ruleValue)) { returnValue = true; }
                        break;
                    case Enums.STR_Condition.IsNotEqual:
                        if (!serverValue.Equals(ruleValue)) { returnValue = true; }
                        break;
                }
                return returnValue;
            }
            catch (Exception exc)
            {
                throw new Exception(MethodBase.GetCurrentMethod().Name + Resources.For + e.ToInfo() + Resources.Error + exc.Message);
            }
        }
    }
}
