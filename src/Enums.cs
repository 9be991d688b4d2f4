/*
 * Holds the library's shared enumerations and a few helpers around them. TryParseClassId and
 * ParseClassId map a Vault entity class id onto ClassIds by comparing member names with case
 * ignored. The id is given either as text or read from an entity's EntityClass.ServerId. N_A
 * stands for no match, and the Parse forms wrap the Try forms and drop their success flag. IsSet
 * is an extension method that tests any enum value for bits it shares with another.
 */
using Autodesk.Connectivity.WebServices;
using System;

namespace Ixsato.EVVETIA.Common4VLT
{
    /// <summary>
    /// Class contains all Enums
    /// </summary>
    public static class Enums
    {
        public const string VaultVersion = "2026";

        /// <summary>
        /// Scans every ClassIds member, N_A included, and stops at the first whose name equals the
        /// text with case ignored. For example "item" gives ITEM and true, while "n_a" or "XYZ"
        /// both leave N_A and return false. A null entityClassId throws NullReferenceException at
        /// the Equals call.
        /// </summary>
        public static bool TryParseClassId(string entityClassId, out ClassIds classId)
        {
            classId = ClassIds.N_A;
            foreach (ClassIds entityClass in Enum.GetValues(typeof(ClassIds)))
            {
                if (entityClassId.Equals(entityClass.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    classId = entityClass;
                    break;
                }
            }
            return classId != ClassIds.N_A;
        }

        /// <summary>
        /// Uses the same name match as the string overload, applied to the entity's
        /// EntityClass.ServerId. A null entity, EntityClass or ServerId throws
        /// NullReferenceException before any comparison.
        /// </summary>
        public static bool TryParseClassId(Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity entity, out ClassIds classId)
        {
            classId = ClassIds.N_A;
            foreach (ClassIds entityClass in Enum.GetValues(typeof(ClassIds)))
            {
                if (entity.EntityClass.ServerId.Equals(entityClass.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    classId = entityClass;
                    break;
                }
            }
            return classId != ClassIds.N_A;
        }

        /// <summary>
        /// Returns N_A when the text matches no member, so the result alone cannot tell an unknown
        /// id from the text "N_A".
        /// </summary>
        public static ClassIds ParseClassId(string entityClassId)
        {
            ClassIds classIds = ClassIds.N_A;
            Enums.TryParseClassId(entityClassId, out classIds);
            return classIds;
        }

        public static ClassIds ParseClassId(Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity entity)
        {
            ClassIds classIds = ClassIds.N_A;
            Enums.TryParseClassId(entity, out classIds);
            return classIds;
        }

        /// <summary>
        /// Converts both values to UInt32 and reports whether they share any bit: Flag2|Flag8 (10)
        /// against Flag8 (8) gives 8, so true. For enums that are not flags it still only tests bit
        /// overlap, so SearchOpers.IsExactlyOrEquals (3) against Contains (1) is true. Negative
        /// values such as BomDepth.N_A (-1), or values above UInt32.MaxValue, make Convert throw
        /// OverflowException.
        /// </summary>
        public static bool IsSet(this System.Enum input, System.Enum matchTo)
        {
            return (Convert.ToUInt32(input) & Convert.ToUInt32(matchTo)) != 0;
        }

        /// <summary>
        /// Enum of all essential vault entity classes
        /// </summary>
        public enum ClassIds
        {
            /// <summary>
            /// TryParseClassId compares members by name, so renaming one changes which server class
            /// ids parse. The implicit values run from FLDR = 0 to CUSTENT = 7.
            /// </summary>
            FLDR,
            FILE,
            ITEM,
            CO,
            LINK,
            ITEMRDES,
            FRMMSG,
            CUSTENT,
            /// <summary>
            /// The failure sentinel of TryParseClassId; its explicit 8 follows CUSTENT's 7, so it
            /// equals no other member.
            /// </summary>
            N_A = 8
        }

        /// <summary>
        /// BOM retrieval depth type
        /// </summary>
        public enum BomDepth
        {
            /// <summary>
            /// -1 marks an unset depth, which leaves NoBom = 0, OneLevel = 1 and AllLevels = 2.
            /// </summary>
            N_A = -1,
            /// <summary>
            /// order is NoBOM Data retrival = False
            /// </summary>
            NoBom,
            /// <summary>
            /// order is Level One
            /// </summary>
            OneLevel,
            /// <summary>
            /// order is All Levels
            /// </summary>
            AllLevels
        }

        /// <summary>
        /// Vault Dbase type
        /// </summary>
        public enum VaultProductTypes
        {
            Basic,
            Workgroup,
            Professional,
        }


        /// <summary>
        /// Status calculation type; Default shows the standard label
        /// </summary>
        public enum EclmStatusCalculationType { Default }

        /// <summary>
        /// Condition functions for string and list-valued properties
        /// </summary>
        public enum STR_Condition { Contains, NotContains, Start, NotStart, End, NotEnd, IsEmpty, NotEmpty, IsEqual, IsNotEqual }

        /// <summary>
        /// Condition functions for numeric properties
        /// </summary>
        public enum NRC_Condition { Equal, NotEqual, GreaterThan, LowerThan, GreaterEqual, LowerEqual }

        /// <summary>
        /// Condition functions for date properties
        /// </summary>
        public enum DT_Condition { Is, IsNot, IsGreaterThan, IsLessThan, IsGreaterThanOrEqualTo, IsLessThanOrEqualTo }

        /// <summary>
        /// Condition functions for boolean properties
        /// </summary>
        public enum BOL_Condition { Is }

        /// <summary>
        /// File types offered as enumerated condition values; None is never offered
        /// </summary>
        public enum FileType { None, Part, Assembly, Drawing, Presentation }

        /// <summary>
        /// Commandpart result type
        /// </summary>
        public enum Result
        {
            OK,
            Warning,
            Error
        }



        /// <summary>
        /// Behaviour selection in Jobs
        /// </summary>
        public enum BehaviourClassNames
        {
            /// <summary>
            /// The explicit 0 start gives the members the values 0 to 3.
            /// </summary>
            Category = 0,
            UserDefinedProperty,
            RevisionScheme,
            LifeCycle
        }

        /// <summary>
        /// VaultAdmin SingleConstraint search modes types
        /// </summary>
        public enum SearchOpers : long
        {
            /// <summary>
            /// Values run from 1 to 10 on a long underlying type. Passed to IsSet they are tested
            /// as overlapping bits, not as distinct modes.
            /// </summary>
            Contains = 0x1L,
            DoesNotContain = 0x2L,
            IsExactlyOrEquals = 0x3L,
            IsEmpty = 0x4L,
            IsNotEmpty = 0x5L,
            GreaterThan = 0x6L,
            GreaterThanOrEqualTo = 0x7L,
            LessThan = 0x8L,
            LessThanOrEqualTo = 0x9L,
            NotEqualTo = 0xaL
        }

        internal enum InternalCodeSet1
        {
            Value0 = 0,
            Value1 = 1,
            Value2 = 2,
            Value3 = 3,
            Value4 = 4,
            Value5 = 5,
            Value6 = 6,
            Value7 = 7,
            Value8 = 8,
            Value9 = 9
        }

        internal enum InternalCodeSet2
        {
            Value0 = 0,
            Value1 = 1,
            Value2 = 2,
            Value3 = 3,
            Value4 = 4,
            Value5 = 5
        }

        /// <summary>
        /// Each member is a single bit from 1 to 32, so any combination is unique and IsSet can
        /// test each flag in it.
        /// </summary>
        internal enum InternalFlagSet
        {
            Flag1 = 1,
            Flag2 = 2,
            Flag4 = 4,
            Flag8 = 8,
            Flag16 = 16,
            Flag32 = 32
        }

        internal enum InternalCodeSet3
        {
            Value1 = 1
        }

        internal enum InternalCodeSet4
        {
            Value1 = 1,
            Value2 = 2
        }

        /// <summary>
        /// Values run from 0 to 35 but skip 24 and 29, so casting either number gives a value with
        /// no named member.
        /// </summary>
        internal enum InternalCodeSet5
        {
            Value0 = 0,
            Value1 = 1,
            Value2 = 2,
            Value3 = 3,
            Value4 = 4,
            Value5 = 5,
            Value6 = 6,
            Value7 = 7,
            Value8 = 8,
            Value9 = 9,
            Value10 = 10,
            Value11 = 11,
            Value12 = 12,
            Value13 = 13,
            Value14 = 14,
            Value15 = 15,
            Value16 = 16,
            Value17 = 17,
            Value18 = 18,
            Value19 = 19,
            Value20 = 20,
            Value21 = 21,
            Value22 = 22,
            Value23 = 23,
            Value25 = 25,
            Value26 = 26,
            Value27 = 27,
            Value28 = 28,
            Value30 = 30,
            Value31 = 31,
            Value32 = 32,
            Value33 = 33,
            Value34 = 34,
            Value35 = 35
        }
    }
}
