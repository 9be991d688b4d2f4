using System;
using System.Collections.Generic;

using static Ixsato.EVVETIA.Common4VLT.Enums;

namespace Ixsato.EVVETIA.Common4VLT.ConfigControls
{
    #region Properties
    /// <summary>

    /// Properties

    /// </summary>
    [Serializable]
    public class ConditionRulesConfig
    {
        /// <summary>
        /// AtLeastOne Flag

        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public bool AtLeastOne { get; set; }

        /// <summary>
        /// Liste der Einschränkungen.

        /// </summary>
        [System.Xml.Serialization.XmlArrayItem("ConditionRule", IsNullable = false)]
        public List<ConditionRule> ConditionRules { get; set; }

        /// <summary>
        /// Defaults used when the XML leaves out the attribute or the list. ConditionRules starts
        /// empty rather than null.
        /// </summary>
        public ConditionRulesConfig()
        {
            AtLeastOne = false;
            ConditionRules = new List<ConditionRule>();
        }
    }

    /// <summary>
    /// Properties für Bedingungsregeln
    /// </summary>
    [Serializable]
    public class ConditionRule
    {
        /// <summary>
        /// Checked flag

        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public bool Checked { get; set; }

        /// <summary>
        /// ClassID

        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public ClassIds EntityClassId { get; set; }

        /// <summary>
        /// Bedienung

        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public string Condition { get; set; }

        /// <summary>
        /// Wert

        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public string Value { get; set; }

        /// <summary>
        /// PropefId

        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public long PropDefId { get; set; }

        /// <summary>
        /// DisplayName

        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public string DisplayName { get; set; }

        /// <summary>
        /// DataType

        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public string DataType { get; set; }

        /// <summary>
        /// Info Fuer Tooltip.

        /// </summary>
        /// <returns></returns>
        public string ToInfo()
        {
            // Each rule gives one line that ends in CRLF, so the text for several rules can be
            // joined to make a multi-line tooltip. Example: "N_A: Title (String): \"Contains:
            // abc\"" followed by a line break.
            return $"{EntityClassId}: {DisplayName} ({DataType}): \"{Condition}: {Value}\"\r\n";
        }
    }

    /// <summary>
    /// An enum value offered in a combo box, shown by its name.
    /// </summary>
    public class ComboValue
    {
        public Enum Value { get; private set; }

        public void Initialize(Enum value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return Value?.ToString() ?? string.Empty;
        }
    }
    #endregion
}
