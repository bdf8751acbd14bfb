/*
 * Holds reflection wrappers around CRM's LabelCache and its two label dictionary caches, plus
 * replacement methods for ribbon diff updates, label lookup and command bar building.
 * LabelCacheWrapper reads LabelCache's private organization and system cache fields into the two
 * dictionary wrappers. TryLookupEntry then searches the organization labels first and the shared
 * system labels second, and rewrites two fixed label texts in the result. GetCommandBarDescription
 * calls RibbonXml's private GetCommandBarPieces and serializes the definitions gathered into the
 * dictionaries it passed, together with the layout XML.
 */
namespace DRANOZA.Alvirex.BeldeTo.CRM2019
{
  using DRANOZA.Alvirex.Library.BeldeTo.Attributes;
  using Microsoft.Crm;
  using Microsoft.Crm.Application.Ribbon;
  using Microsoft.Crm.Application.SharedObjects.Ribbon;
  using Microsoft.Crm.Caching;
  using Microsoft.Crm.Metadata;
  using System;
  using System.Collections.Generic;
  using System.Collections.Concurrent;
  using System.Globalization;
  using System.Reflection;
  using System.Xml;

  public class Wrappers
  {
      public class LabelCacheWrapper {

          private object _this;

          public OverrideLabelDictionaryCacheWrapper _orgLabelSetCache;

          public SystemLabelDictionaryCacheWrapper _systemLabelSetCache;

          private MethodInfo M_TryGetOrganizationLanguagePackVersionData;

          public LabelCacheWrapper(object instance) {

              _this = instance;

              // FieldInfo.GetValue requires the wrapped instance to be a LabelCache or derived
              // from it; any other object throws from reflection here in the constructor.
              var orgLabelSetCache = typeof(LabelCache).GetField("_orgLabelSetCache",  BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_this);
              _orgLabelSetCache = new OverrideLabelDictionaryCacheWrapper( orgLabelSetCache );

              var systemLabelSetCache = typeof(LabelCache).GetField("_systemLabelSetCache", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_this);
              _systemLabelSetCache = new SystemLabelDictionaryCacheWrapper( systemLabelSetCache );

              // Looked up once per wrapper on the LabelCache type, with both public and non-public
              // flags, so the method is found whatever its access level.
              M_TryGetOrganizationLanguagePackVersionData = Type.GetMethod("TryGetOrganizationLanguagePackVersionData", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
          }

          public LabelCache This { 
            get {
              // The as cast gives null when the wrapped object is not a LabelCache.
              return _this as LabelCache;
            }
          }

          public Type Type
          {
              get
              {
                  return (typeof(LabelCache));
              }
          }

          public bool TryGetOrganizationLanguagePackVersionData(int languageCode,
              IOrganizationContext context, out OrganizationLanguagePackVersionCacheData cacheData) {

                object[] parameterValues;

                // Reflection writes an out argument back into the argument array, so the array is
                // kept and slot 2 is read after the call.
                var result = (bool)M_TryGetOrganizationLanguagePackVersionData.Invoke(_this, parameterValues = new object[3]
                {
                  (object) languageCode,
                  (object) context,
                  null
                });

                cacheData = (OrganizationLanguagePackVersionCacheData)parameterValues[2];

                return result;
          }
      }

      public class OverrideLabelDictionaryCacheWrapper{

            private object _this;

            public OverrideLabelDictionaryCacheWrapper(object instance) {
              _this = instance;
            }

            public LabelDictionary LookupEntry(int languageCode, IOrganizationContext context)
            {
                // The method is looked up on the base type of the runtime object, not on the
                // object's own type, and the search is repeated on every call.
                return (LabelDictionary)_this.GetType().BaseType.GetMethod("LookupEntry").Invoke(_this, new object[] { languageCode, context });
            }
      }

      public class SystemLabelDictionaryCacheWrapper {

            private object _this;

            public SystemLabelDictionaryCacheWrapper(object instance) {
                _this = instance;
            }

            public LabelDictionary LookupEntry(SystemLabelDictionaryCacheKey key, IOrganizationContext context)
            {
                // The as cast gives null for any other cache type, and the call on the next line
                // then fails with NullReferenceException.
                var _this2 = _this as
                    BasicCrmCache<SystemLabelDictionaryCacheKey, LabelDictionary>;

                return _this2.LookupEntry(key, context);
            }
      }
  }

  [Rider]
  public class BeldeTo_RibbonCustomization
  {
    [Rider("Microsoft.Crm.ObjectModel.RibbonDiffService.Update")]
    [RiderType("Generic")]
    public void RibbonServicesUpdate(object entity, object context)
    {

      var methoodInfo = GetType().GetMethod("UpdateInternal", BindingFlags.Instance | BindingFlags.NonPublic);

      try {
          methoodInfo.Invoke(this, new object[] { entity, null, context, null, string.Empty });
      }catch(System.Exception e) {

      }
    }

    public object UpdateInternal(object entity, object controlMapping, object context, out object ribbonDiffMoniker, object originalRDX) {

        ribbonDiffMoniker = null;

        throw new System.Exception();
    }

    public Label TryLookupEntry(int languageCode, Guid objectId, string objectColumnName,
            IOrganizationContext context) {

            // A language code of 0 means none was given, so the organization's base language is
            // used instead.
            if (languageCode == 0) {
                 languageCode = OrganizationBaseLanguage.GetOrganizationBaseLanguage(context);
            }

            var key = new LabelDictionaryKey(objectId, objectColumnName);
            Label label = null;

            OrganizationLanguagePackVersionCacheData languagePackVersionCacheData = null;

            // The wrapper reads LabelCache fields from this, so this call depends on the runtime
            // instance being a LabelCache.
            var thisWrapper = new Wrappers.LabelCacheWrapper(this);

            thisWrapper.TryGetOrganizationLanguagePackVersionData(languageCode, context, out languagePackVersionCacheData);

            // The system cache key is built only when language pack version data was found;
            // otherwise it stays null.
            var systemLabelDictionaryCacheKey = languagePackVersionCacheData == null ? null : Activator.CreateInstance(
                typeof(SystemLabelDictionaryCacheKey),
                BindingFlags.NonPublic | BindingFlags.Instance,
                null,
                new object[2]
                {
                  (object) languageCode,
                  (object) languagePackVersionCacheData.LanguagePackVersion
                },
                (CultureInfo) null) as SystemLabelDictionaryCacheKey;

            // The organization labels are checked first. The shared system labels are checked only
            // when the key is missing there, version data is found again and cache sharing is
            // enabled.
            if (!((ConcurrentDictionary<LabelDictionaryKey, Label>)thisWrapper._orgLabelSetCache.LookupEntry(languageCode, context)).TryGetValue(key, out label) && thisWrapper.TryGetOrganizationLanguagePackVersionData(languageCode, context, out languagePackVersionCacheData) && languagePackVersionCacheData.IsCacheSharingEnabled)
                ((ConcurrentDictionary<LabelDictionaryKey, Label>)thisWrapper._systemLabelSetCache.LookupEntry(systemLabelDictionaryCacheKey, context)).TryGetValue(key, out label);

            if (label != null) {
                // When the label text exactly matches either of the two strings, it is replaced
                // with the same placeholder text; other labels are returned as found.
                if (label.LabelDescription != null && label.LabelDescription.Label == "Resolve Case") {
                    label.LabelDescription.Label = "zzzzz zzz";
                }

                if (label.LabelDescription != null && label.LabelDescription.Label == "حل الحالة") {
                    label.LabelDescription.Label = "zzzzz zzz";
                }
            }

            return label;
    }

    public static CommandBarDescription GetCommandBarDescription(RibbonPageContext pageContext, int languageCode, IOrganizationContextEx context, IMenuBuilderFactory menuBuilderFactory, Dictionary<string, List<string>> jsDependencies = null, Dictionary<string, List<KeyValuePair<string, Guid>>> resxDependencies = null)
    {
    Dictionary<string, Dictionary<string, RibbonCommandDefinition>> commandDefinitions = new Dictionary<string, Dictionary<string, RibbonCommandDefinition>>();
    Dictionary<string, Dictionary<string, RuleDefinition>> ruleDefinitions = new Dictionary<string, Dictionary<string, RuleDefinition>>();
    Dictionary<string, Dictionary<string, RuleDefinition>> otherRuleDefinitions = new Dictionary<string, Dictionary<string, RuleDefinition>>();
    // The private static method is looked up on every call. The three dictionaries start empty and
    // are read after the call, so any entries in them come from GetCommandBarPieces.
    MethodInfo method = typeof (RibbonXml).GetMethod("GetCommandBarPieces", BindingFlags.Static | BindingFlags.NonPublic);

      XmlDocument xmlDocument = (XmlDocument)method.Invoke(null, new object[13]
      {
        (object) pageContext,
        (object) languageCode,
        (object) false,
        (object) context,
        (object) commandDefinitions,
        (object) ruleDefinitions,
        (object) otherRuleDefinitions,
        (object) menuBuilderFactory,
        null,
        null,
        (object) true,
        (object) jsDependencies,
        (object) resxDependencies
      });

      // Command and rule definitions are serialized to JSON through RibbonJavaScriptSerialization,
      // and the layout is the full outer XML of the returned document.
      var jj =  new CommandBarDescription()
      {
        CommandDefinitions = RibbonXml.BuildCommandJson<RibbonCommandDefinition>(commandDefinitions, new Func<RibbonCommandDefinition, string>(RibbonJavaScriptSerialization.GetCommandJson)),
        RuleDefinitions = RibbonXml.BuildCommandJson<RuleDefinition>(ruleDefinitions, new Func<RuleDefinition, string>(RibbonJavaScriptSerialization.GetRuleJson)),
        CommandBarLayout = xmlDocument.OuterXml,
      };

      return jj;
    }
  }
}
