/*
 * Reads and converts Vault property values and definitions through both the web-service layer and
 * the connection's PropertyManager. Display names are resolved to PropertyDefinition objects
 * first. Bulk reads then fill every requested entity with default values and overwrite them with
 * whatever PropInst or property values come back. The core GetEntsPropVals does this filling for
 * the bulk display-name read and the obsolete single-entity read. The other helpers build defaults
 * from data types, turn name/value pairs into PropInstParamArray payloads, collect behaviour ids
 * for a category, decode thumbnail bytes and resolve an item number from a file's mapped BOM or
 * component properties.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Ixsato.EVVETIA.Common4VLT.Properties;

namespace Ixsato.EVVETIA.Common4VLT;

/// <summary>
/// Stateless set of static helpers. Each call needs an open Connection or WebServiceManager passed
/// in and keeps nothing between calls.
/// </summary>
public class PropertyMaster
{
    /// <summary>
    /// získání thumbnailu z modelu
    /// </summary>
    /// <param name="propVal">Thumbnail z VLT property</param>
    /// <param name="width">požadovaná šířka náhledu</param>
    /// <param name="height">požadovaná výška náhledu</param>
    /// <returns>získaný thumbnail z modelu</returns>
    public static Image GetThumbnail(object propVal, int width, int height)
    {
        // Anything other than a byte array, including null, yields null without touching the
        // stream.
        if (ReferenceEquals(null, propVal) || !(propVal is byte[] bytes))
        {
            return null;
        }

        Image thumbnailImage = null;

        using MemoryStream stream = new(bytes);
        //Method 1
        try
        {
            // First attempt skips the first 12 bytes and reads the rest as a metafile. The
            // thumbnail callback is never used, so IntPtr.Zero is passed as its data.
            stream.Seek(12, SeekOrigin.Begin);
            using Metafile metafile = new(stream);
            thumbnailImage = metafile.GetThumbnailImage(width, height, Callback, IntPtr.Zero);
        }
        catch
        {
            thumbnailImage = null;
        }

        // Reached when the metafile read threw or produced nothing. The same stream is reused for
        // the second attempt.
        if (thumbnailImage is null)
        {
            //Method2 
            try
            {
                // The second attempt rewinds to byte 0 and lets Image.FromStream detect the
                // format, with validation on. If this also throws, the method returns null rather
                // than propagating the error.
                stream.Seek(0, SeekOrigin.Begin);
                using Image image = Image.FromStream(stream, true);
                thumbnailImage = image.GetThumbnailImage(width, height, Callback, IntPtr.Zero);
            }
            catch
            {
                thumbnailImage = null;
            }
        }

        return thumbnailImage;
    }

    /// <summary>
    /// Abort callback required by GetThumbnailImage. Returning false means thumbnail generation is
    /// never cancelled.
    /// </summary>
    private static bool Callback()
    {
        return false;
    }

    /// <summary>
    /// Maps each display name to its definition for the given class, keeping the caller's value.
    /// The definitions are fetched again for every key. A name with no match throws a
    /// resource-formatted exception naming the vault and class. Two keys that differ only in case
    /// resolve to the same definition, and the second Add then throws.
    /// </summary>
    public static Dictionary<PropertyDefinition, object> GetVdfPropDefDictByPropDispNames(Connection vltCn, Enums.ClassIds classId, Dictionary<string, object> propVals)
    {
        Dictionary<PropertyDefinition, object> result = new();

        foreach (var kvp in propVals)
        {
            // The comparison is invariant-culture and case-insensitive, and the first match wins.
            var propDef = vltCn.PropertyManager.GetPropertyDefinitions(classId.ToString(), null, PropertyDefinitionFilter.IncludeAll).Values.FirstOrDefault(e => e.DisplayName.Equals(kvp.Key, StringComparison.InvariantCultureIgnoreCase));
            if (propDef == null)
            {
                throw new Exception(string.Format(Resources.PropertyNotFoundInVaultForEntityType, kvp.Key, vltCn.Vault, classId));
            }

            result.Add(propDef, kvp.Value);
        }

        return result;
    }

    /// <summary>
    /// Only definitions with list values are checked. For any other definition the raw value is
    /// returned as is, whatever the flag says.
    /// </summary>
    public static object GetEnumeratedPropVal(PropertyDefinition propDef, object propVal, bool forceUsingOnlyEnumValues = false)
    {
        if (propDef.HasListValues)
        {
            // The list entry's value is compared to the raw value. A value that matches no list
            // entry is returned unchanged unless forceUsingOnlyEnumValues is set, in which case
            // the definition's default is used instead.
            PropertyDefinition.EnumeratedValue val = propDef.ValueList.FirstOrDefault(e => Equals(e.Value, propVal));
            if (val != null)
            {
                return val.Value;
            }
            else if (forceUsingOnlyEnumValues)
            {
                return propDef.DefaultValue;
            }
        }

        return propVal;
    }

    /// <summary>
    /// Builds the payload for a property update. Each entry carries the definition's Id and its
    /// value after list matching, without forcing, so a value outside the list is still sent
    /// unchanged.
    /// </summary>
    public static PropInstParamArray GetPropInstParamArray(Dictionary<PropertyDefinition, object> propVals)
    {
        List<PropInstParam> propinstParams = new();
        foreach (var kvp in propVals)
        {
            PropInstParam param = new();
            param.PropDefId = kvp.Key.Id;
            param.Val = GetEnumeratedPropVal(kvp.Key, kvp.Value);
            propinstParams.Add(param);
        }

        return new PropInstParamArray { Items = propinstParams.ToArray() };
    }

    /// <summary>
    /// Collects behaviour ids from every configuration of the given category that carries the
    /// user-defined-property behaviour. A null response, or a category with no such configuration,
    /// yields an empty list.
    /// </summary>
    public static IEnumerable<long> GetUserDefinedPropDefIdsByCategory(WebServiceManager webSvcMgr, long catId)
    {
        List<long> result = new();
        // The first argument is null and the second is true. The behaviour name comes from the
        // enum's ToString, so renaming that enum member changes the query.
        CatCfg[] catCfgs = webSvcMgr.CategoryService.GetCategoryConfigurationsByBehaviorNames(null, true, new string[] { Enums.BehaviourClassNames.UserDefinedProperty.ToString() });
        if (catCfgs is not null)
        {
            foreach (CatCfg catCfg in catCfgs.Where(e => e.Cat.Id == catId))
            {
                if (catCfg.BhvCfgArray is not null)
                {
                    foreach (BhvCfg bhvCfg in catCfg.BhvCfgArray)
                    {
                        if (bhvCfg.BhvArray is not null)
                        {
                            foreach (Bhv bhv in bhvCfg.BhvArray)
                            {
                                // An id is added once per configuration that lists it, so repeats
                                // are not removed.
                                result.Add(bhv.Id);
                            }
                        }
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// získání property z enitity - načítá se jedno PropDefId - SINGLE načítání!
    /// </summary>
    /// <remarks>Načteme jen jeden název vlastnosti. Není vhodná pro používání ve FormOpenActions, spíše pro boční lišty.</remarks>
    /// <param name="vltCn">Vault připojení</param>
    /// <param name="classId">Typ property (EntityClassId)</param>
    /// <param name="entityIds">ID jednotlivých entit</param>
    /// <param name="propDefId">ID vlastnosti, které načítáme</param>
    /// <param name="defaultPropVal">výchozí hodnota vlastnosti</param>
    /// <returns>hodnota načítané propDefId pro jednotlivé svoje rodiče</returns>
    public static object[] GetSinglePropVal(Connection vltCn, Enums.ClassIds classId, long[] entityIds, long propDefId, object defaultPropVal)
    {
        // Entries line up by index with entityIds. Every slot starts as defaultPropVal and is
        // replaced only by a non-null value returned for that entity.
        object[] results = new object[entityIds.Length];
        // Records the current step so that the rethrown message says where the failure happened.
        // It is updated before each stage.
        string task = Resources.NotDefined;
        try
        {
            task = Resources.CheckingArraySize;
            // A negative id is rejected before any service call. Like every other failure here,
            // this error is rewrapped by the catch below.
            if (propDefId < 0)
            {
                throw new Exception(string.Format(Resources.CannotFindPropDefWithDispname));
            }

            task = Resources.CallingVaultPropertyService;
            PropInst[] propInsts = vltCn.WebServiceManager.PropertyService.GetProperties(classId.ToString(), entityIds, new long[] { propDefId });
            for (int i = 0; i < entityIds.Length; i++)
            {
                results[i] = defaultPropVal;
                if (propInsts != null)
                {
                    task = Resources.SearchingPropertyValue;
                    // Only the first PropInst for an entity is used. For example, with ids [5, 7]
                    // and a result only for 7, the output is [defaultPropVal, value of 7].
                    PropInst propInst = propInsts.FirstOrDefault(e => e.EntityId == entityIds[i]);
                    if (propInst != null && propInst.Val != null)
                    {
                        results[i] = propInst.Val;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Every exception, including argument errors, becomes a new Exception whose message
            // combines the last task text with the original message.
            throw new Exception(string.Format(Resources.ErrorWhileGetProperties, task, ex.Message));
        }

        return results;
    }

    /// <summary>
    /// získání property pro více entit
    /// </summary>
    /// <param name="vltCn">Vault připojení</param>
    /// <param name="classId">Typ hodnoty</param>
    /// <param name="entityIds">ID jednotlivých entit</param>
    /// <param name="propDispNames">název vlastnosti (string)</param>
    /// <param name="defaultPropVals">výchozí hodnota vlastnosti</param>
    /// <returns>seznam hodnot pro více entit</returns>
    public static Dictionary<long, object[]> GetEntsPropVals(Connection vltCn, Enums.ClassIds classId, long[] entityIds, string[] propDispNames, object[] defaultPropVals = null)
    {
        // Throws if any display name cannot be resolved, so the service is only called once all
        // names are known.
        PropertyDefinition[] propDefs = GetPropDefsByPropDispNames(vltCn, propDispNames, classId);
        if (defaultPropVals == null)
        {
            // Without caller defaults, the defaults come from each definition's data type, for
            // example false, DateTime.MinValue, 0 or an empty string.
            defaultPropVals = GetDefaultPropValues(propDefs);
        }
        else if (defaultPropVals.Length != propDispNames.Length)
        {
            throw new Exception(Resources.PropDispNamesMustHaveEqualCountAsDefaultPropVals);
        }

        // The definition ids are projected twice in the same order, so positions in
        // defaultPropVals match the ids handed to the core method.
        PropInst[] propInsts = vltCn.WebServiceManager.PropertyService.GetProperties(classId.ToString(), entityIds, propDefs.Select(e => e.Id).ToArray());
        Dictionary<long, object[]> results = new();    //<child_id, propVals>
        foreach (var kvp in GetEntsPropVals(entityIds, propDefs.Select(e => e.Id).ToArray(), propInsts, defaultPropVals))
        {
            // The core method returns one dictionary per distinct entity id. Each becomes an array
            // of that dictionary's values, and a repeated entity id appears only once.
            results.Add(kvp.Key, kvp.Value.Values.ToArray());
        }

        return results;
    }

    /// <summary>
    /// Získání property pro jednu entity - Bulk operace - doporučuje se místo jednoduchého volání GetProperties!
    /// </summary>
    /// <param name="vltCn">Vault připojení</param>
    /// <param name="classId">Typ hodnoty</param>
    /// <param name="entityId">ID jedné entity</param>
    /// <param name="propDispNames">název vlastnosti (string)</param>
    /// <param name="defaultPropVals">výchozí hodnota vlastnosti</param>
    /// <returns>hodnota pro jednu entity</returns>
    [Obsolete("Požij oddělené načtení PropDefs", true)]
    public static object[] GetPropVals(Connection vltCn, Enums.ClassIds classId, long entityId, string[] propDispNames, object[] defaultPropVals = null)
    {
        // The Obsolete attribute is set to error, so any call to this overload fails to compile
        // and the body can only run through reflection.
        PropertyDefinition[] propDefs = GetPropDefsByPropDispNames(vltCn, propDispNames, classId);
        if (defaultPropVals == null)
        {
            defaultPropVals = GetDefaultPropValues(propDefs);
        }
        else if (defaultPropVals.Length != propDefs.Length)
        {
            throw new Exception(Resources.PropDispNamesMustHaveEqualCountAsDefaultPropVals);
        }

        PropInst[] propInsts = vltCn.WebServiceManager.PropertyService.GetProperties(classId.ToString(), new long[] { entityId }, propDefs.Select(e => e.Id).ToArray());
        // Takes the single entry produced for entityId and returns its values as an array.
        return GetEntsPropVals(new long[] { entityId }, propDefs.Select(e => e.Id).ToArray(), propInsts, defaultPropVals).FirstOrDefault().Value.Values.ToArray();
    }

    /// <summary>
    /// Unlike the core method, this overload keys the result by PropertyDefinition objects and
    /// passes each returned value through list-value matching. Repeated definitions in propDefs
    /// throw on Add.
    /// </summary>
    public static Dictionary<long, Dictionary<PropertyDefinition, object>> GetPropVals(
        Connection vltCn, Enums.ClassIds classId, IEnumerable<long> entityIds, PropertyDefinition[] propDefs, object[] defaultPropVals = null)
    {
        if (defaultPropVals == null)
        {
            // These defaults are the definitions' own DefaultValue, not the data-type defaults
            // that GetDefaultPropValues would give.
            defaultPropVals = new object[propDefs.Length];
            for (int i = 0; i < propDefs.Length; i++)
            {
                defaultPropVals[i] = propDefs[i].DefaultValue;
            }
        }
        else if (defaultPropVals.Length != propDefs.Length)
        {
            throw new Exception(Resources.PropDispNamesMustHaveEqualCountAsDefaultPropVals);
        }

        // entityIds is enumerated here and again in the loop, so it should yield the same ids both
        // times.
        PropInst[] propInsts = vltCn.WebServiceManager.PropertyService.GetProperties(classId.ToString(), entityIds.ToArray(), propDefs.Select(e => e.Id).ToArray());
        Dictionary<long, Dictionary<PropertyDefinition, object>> results = new();    //<child_id, Dictionary<PropName,PropValue>>
        foreach (long id in entityIds)
        {
            // Repeated entity ids map to the same entry, which the first pass has already filled.
            if (!results.ContainsKey(id))
            {
                results.Add(id, new Dictionary<PropertyDefinition, object>());
            }
            else
            {
                continue;
            }

            for (int i = 0; i < propDefs.Length; i++)
            {
                // Every requested definition is present even when the service returns nothing for
                // the entity.
                results[id].Add(propDefs[i], defaultPropVals[i]);
            }

            if (propInsts != null && propInsts.Any())
            {
                var propInstsbyId = propInsts.Where(e => e.EntityId == id);
                if (propInstsbyId != null && propInstsbyId.Any())
                {
                    foreach (PropertyDefinition propDef in propDefs)
                    {
                        PropInst propInst = propInstsbyId.FirstOrDefault(e => e.PropDefId == propDef.Id);
                        if (propInst != null && propInst.Val != null)
                        {
                            // A null value keeps the default. A non-null value replaces it after
                            // GetEnumeratedPropVal, without forcing list values.
                            results[id][propDef] = GetEnumeratedPropVal(propDef, propInst.Val);
                        }
                    }
                }
            }
        }

        return results;
    }

    /// <summary>
    /// Reads through PropertyManager for one entity object instead of the web service. Result
    /// positions follow propDefs. The length check uses a different resource message than the other
    /// overloads.
    /// </summary>
    public static object[] GetPropVals(Connection vltCn, IEntity vltEnt, PropertyDefinition[] propDefs, object[] defaultPropVals = null)
    {
        if (defaultPropVals == null)
        {
            defaultPropVals = GetDefaultPropValues(propDefs);
        }
        else if (defaultPropVals.Length != propDefs.Length)
        {
            throw new Exception(Resources.IncorrentSizeOfDefaultPropVals);
        }

        // GetValues is asked only for vltEnt. Definitions that are absent from its result are
        // treated as null below.
        var propVals = vltCn.PropertyManager.GetPropertyValues(new IEntity[] { vltEnt }, propDefs, null).GetValues(vltEnt);
        object[] results = new object[propDefs.Length];
        for (int i = 0; i < propDefs.Length; i++)
        {
            object val = null;
            if (propVals.ContainsKey(propDefs[i]))
            {
                val = propVals[propDefs[i]].Value;
            }

            // Null and missing values both fall back to the caller's default. Only real values go
            // through list matching.
            if (val == null)
            {
                val = defaultPropVals[i];
            }
            else
            {
                val = GetEnumeratedPropVal(propDefs[i], val);
            }

            results[i] = val;
        }

        return results;
    }

    public static object[] GetPropVals(Connection vltCn, IEntity vltEnt, string[] propDispNames, object[] defaultPropVals = null)
    {
        // The class used to resolve the names is derived from the entity itself, so callers cannot
        // ask for a different class.
        PropertyDefinition[] propDefs = GetPropDefsByPropDispNames(vltCn, propDispNames, Enums.ParseClassId(vltEnt));
        return GetPropVals(vltCn, vltEnt, propDefs, defaultPropVals);
    }

    /// <summary>
    /// Gives a neutral value for each definition's data type, with results aligned by index. For
    /// [Bool, String, Numeric] the result is [false, "", 0]. Any other data type yields null.
    /// </summary>
    public static object[] GetDefaultPropValues(PropertyDefinition[] propDefs)
    {
        object[] defaultPropVals = new object[propDefs.Length];
        for (int i = 0; i < propDefs.Length; i++)
        {
            switch (propDefs[i].DataType)
            {
                case PropertyDefinition.PropertyDataType.Bool:
                    defaultPropVals[i] = false; break;
                case PropertyDefinition.PropertyDataType.Date:
                    defaultPropVals[i] = DateTime.MinValue; break;
                case PropertyDefinition.PropertyDataType.Numeric:
                    // The numeric default is a boxed int 0, not a double.
                    defaultPropVals[i] = 0; break;
                case PropertyDefinition.PropertyDataType.String:
                    defaultPropVals[i] = string.Empty; break;
                default:
                    defaultPropVals[i] = null; break;
            }
        }

        return defaultPropVals;
    }

    /// <summary>
    /// Same mapping for web-service PropDef objects, switching on Typ. DateTime maps to
    /// DateTime.MinValue, and any other type gives null.
    /// </summary>
    public static object[] GetDefaultPropValues(PropDef[] propDefs)
    {
        object[] defaultPropVals = new object[propDefs.Length];
        for (int i = 0; i < propDefs.Length; i++)
        {
            switch (propDefs[i].Typ)
            {
                case DataType.Bool:
                    defaultPropVals[i] = false; break;
                case DataType.DateTime:
                    defaultPropVals[i] = DateTime.MinValue; break;
                case DataType.Numeric:
                    defaultPropVals[i] = 0; break;
                case DataType.String:
                    defaultPropVals[i] = string.Empty; break;
                default:
                    defaultPropVals[i] = null; break;
            }
        }

        return defaultPropVals;
    }

    /// <summary>
    /// Nejpodstatnější metoda tohoto modulu!
    /// </summary>
    public static Dictionary<long, Dictionary<long, object>> GetEntsPropVals(long[] entityIds, long[] propDefIds, PropInst[] propInsts, object[] defaultPropVals)
    {
        // Outer key is the entity id and inner key is the property definition id, with values left
        // exactly as the service returned them. Example: ids [10, 10, 11], defIds [1, 2], defaults
        // ["", 0] and instances (10,1,"A"), (11,2,5), (12,1,"X") give {10: {1: "A", 2: 0}, 11: {1:
        // "", 2: 5}}, and entity 12 is ignored.
        Dictionary<long, Dictionary<long, object>> results = new(); //<child_id, Dictionary<PropName,PropValue>>
        string task = Resources.CheckingDefaultPropValues;
        try
        {
            // Checks run in this order, and an empty entity array is an error. An empty propDefIds
            // array passes and yields empty inner dictionaries.
            if (entityIds is null || entityIds.Length == 0)
            {
                throw new Exception(Resources.InputArrayChildIdsNotNull);
            }
            else if (propDefIds is null)
            {
                throw new Exception(Resources.InputArrayPropDefIdsNotNull);
            }
            else if (defaultPropVals is null)
            {
                throw new Exception(Resources.InputArrayPropDispNamesNotNull);
            }
            else if (defaultPropVals.Length != propDefIds.Length)
            {
                throw new Exception(Resources.PropDispNamesMustHaveEqualCountAsDefaultPropVals);
            }

            foreach (long childId in entityIds)
            {
                // Duplicate entity ids share one entry, which the first pass has already filled.
                if (!results.ContainsKey(childId))
                {
                    results.Add(childId, new Dictionary<long, object>());
                }
                else
                {
                    continue;
                }

                task = Resources.SavingDefaultValueToResult;
                // Defaults are written first so that every requested id has a value even if the
                // service omits it.
                for (int i = 0; i < propDefIds.Length; i++)
                {
                    results[childId].Add(propDefIds[i], defaultPropVals[i]);
                }

                if (propInsts is not null)
                {
                    task = Resources.GettingLatestPropVals;
                    PropInst[] propInstsByChildId = propInsts
                    .Where(e => e.EntityId == childId)     //musí se filtrovat, protože pokud dáváme načítat přes WS PropInst - získáváme i externí odkazy nejenom ty, které chceme
                    .ToArray();

                    if (propInstsByChildId is not null && propInstsByChildId.Length != 0)
                    {
                        task = Resources.ConvertingPropInstsToPropDef;
                        foreach (PropInst propInst in propInstsByChildId)
                        {
                            if (propInst.Val != null)
                            {
                                // The indexer adds the key if it is missing, so a PropInst for a
                                // definition id that was not requested also ends up in the inner
                                // dictionary.
                                results[childId][propInst.PropDefId] = propInst.Val;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Wrapped the same way for every failure, using the last task text and this method's
            // identity.
            throw new Exception(AdminMaster.GetExceptionMessage(ex, task, MethodBase.GetCurrentMethod()));
        }

        return results;
    }

    /// <summary>
    /// Result positions match propDispNames. The first name that cannot be resolved throws, and no
    /// partial array is returned.
    /// </summary>
    public static PropertyDefinition[] GetPropDefsByPropDispNames(Connection vltCn, string[] propDispNames, Enums.ClassIds class_id, PropertyDefinitionFilter filter = PropertyDefinitionFilter.IncludeAll)
    {
        string class_id_series = class_id.ToString();
        // N_A passes null instead of a class name to GetPropertyDefinitions. The error message
        // still reports N_A.
        if (class_id == Enums.ClassIds.N_A)
        {
            class_id_series = null;
        }

        PropertyDefinition[] results = new PropertyDefinition[propDispNames.Length];
        for (int i = 0; i < propDispNames.Length; i++)
        {
            // Definitions are fetched again for each name, and a case-insensitive match on display
            // name is used.
            results[i] = vltCn.PropertyManager.GetPropertyDefinitions(class_id_series, null, filter).Values.
                FirstOrDefault(e => e.DisplayName.Equals(propDispNames[i], StringComparison.InvariantCultureIgnoreCase));

            if (results[i] is null)
            {
                throw new Exception(string.Format(Resources.PropertyNotFoundInVaultForEntityType, propDispNames[i], vltCn.Vault, class_id));
            }
        }

        return results;
    }

    /// <summary>
    /// vrací Číslo položky podle VLT property mapování <see cref="SystemPropertyDefinitionIds.MapFileNumbering"/>
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    public static string GetItemNumberByFileProperties(FileIteration file)
    {
        string result = null;
        //VLT údaje jsou přemapovány na standardní systémové vlastnosti - čísla položek se v tom nevyznají ;-)
        //https://help.autodesk.com/view/VAULT/2022/ENU/?guid=GUID-150EVVETIA77-7CA2-4CAC-828C-5887E6F5163F
        PropertyDefinition propDefToMap = file.VaultConnection.PropertyManager.GetPropertyDefinitionBySystemName(SystemPropertyDefinitionIds.MapFileNumbering);
        // Without mappings on the numbering system property the method returns null at once.
        if (propDefToMap.Mappings.HasMappings)
        {
            // FirstOrDefault gives 0 when no content source is returned, which the next check
            // treats as none.
            long contentSourceId = file.VaultConnection.WebServiceManager.DocumentService.GetContentSourceIdsByFileIds(new long[] { file.EntityIterationId }).FirstOrDefault();
            if (contentSourceId > 0)
            {
                //systémová property
                ContentSourceProvider contentSourceProvider = file.VaultConnection.ConfigurationManager.GetContentSourceProvider(contentSourceId);
                // Only the mappings for this file's content-source provider are considered.
                IEnumerable<ContentSourcePropertyMapping> contentSourceMappings = propDefToMap.Mappings.GetContentSourcePropertyMappings(SystemPropertyDefinitionIds.MapFileNumbering, contentSourceProvider.SystemName);
                if (contentSourceMappings != null)
                {
                    // Only read-direction mappings can supply a value. BOM and component
                    // properties are loaded once and shared by all mappings.
                    if (contentSourceMappings.Any(e => e.MappingDirection == MappingDirection.Read))
                    {
                        List<BOMProp> propsBOM = new();
                        BOM bom = file.VaultConnection.WebServiceManager.DocumentService.GetBOMByFileId(file.EntityIterationId);
                        // propsBOM stays empty unless the BOM has properties, so the BOM lookup
                        // below only runs when bom is non-null.
                        if (bom is not null && bom.PropArray is not null && bom.PropArray.Any())
                        {
                            propsBOM.AddRange(bom.PropArray);
                        }
                        List<CompProp> collCompProps = new();
                        CompProp[] compProps = file.VaultConnection.WebServiceManager.DocumentService.GetComponentProperties(file.EntityIterationId, null);
                        if (compProps is not null)
                        {
                            collCompProps.AddRange(compProps);
                        }

                        // Mappings are tried in ascending ReadPriority, and the first non-blank
                        // value wins. For each mapping the BOM attribute is checked before the
                        // component property.
                        foreach (var contentSource in contentSourceMappings.Where(e => e.MappingDirection == MappingDirection.Read).OrderBy(e => e.ReadPriority))
                        {
                            string contentSourceMoniker = contentSource.ContentPropertyDefinition.Moniker;
                            // The BOM moniker match uses current-culture, case-insensitive
                            // comparison.
                            BOMProp bomProp = propsBOM.FirstOrDefault(e => e.Moniker.Equals(contentSourceMoniker, StringComparison.CurrentCultureIgnoreCase));
                            if (bomProp is not null)
                            {
                                // The BOM property only names the attribute. The value is taken
                                // from the component attribute whose PropId is the property's id.
                                BOMCompAttr bomCompAttr = bom.CompAttrArray.FirstOrDefault(e => e.PropId == bomProp.Id);
                                if (bomCompAttr != null && !string.IsNullOrWhiteSpace(bomCompAttr.Val))
                                {
                                    result = bomCompAttr.Val;
                                    break;
                                }
                            }

                            // The component moniker match uses the default Equals, so it is
                            // case-sensitive.
                            CompProp compProp = collCompProps.FirstOrDefault(e => e.Moniker.Equals(contentSourceMoniker));
                            if (compProp != null && compProp.Val != null && !string.IsNullOrWhiteSpace(compProp.Val.ToString()))
                            {
                                result = compProp.Val.ToString();
                                break;
                            }
                        }
                    }
                }
            }
        }

        // Stays null when no mapping produced a non-blank value.
        return result;
    }

    /// <summary>
    /// vrací property definice, které maji datovy typ kompatibilni s Excelem
    /// </summary>
    /// <param name="vltCn"></param>
    /// <param name="class_id"></param>
    /// <returns></returns>
    public static List<PropertyDefinition> GetPropertyDefinitionsWithFriendlyDataType(Connection vltCn, Enums.ClassIds class_id)
    {
        // Keeps only the Bool, Date, Numeric and String data types, the same four that
        // GetDefaultPropValues turns into non-null defaults.
        List<PropertyDefinition> results = new();
        var propDefs = vltCn.PropertyManager.GetPropertyDefinitions(class_id.ToString(), null, PropertyDefinitionFilter.IncludeAll).Values;
        if (propDefs != null)
        {
            foreach (PropertyDefinition propDef in propDefs)
            {
                //pro Excel OK
                if (propDef.DataType == PropertyDefinition.PropertyDataType.Bool
                    || propDef.DataType == PropertyDefinition.PropertyDataType.Date
                    || propDef.DataType == PropertyDefinition.PropertyDataType.Numeric
                    || propDef.DataType == PropertyDefinition.PropertyDataType.String)
                {
                    results.Add(propDef);
                }
            }
        }

        // Sorted by display name with the default string comparer for a stable presentation order.
        return results.OrderBy(e => e.DisplayName).ToList();
    }
}
