/*
 * Extends the list of resx web resources that a web resource depends on: when that list holds the
 * AppCommon 1033 resx but not the 1065 one, the 1065 resx is appended. The three AppCommon resx
 * entries are looked up by name through WebResourceInfoCache on first use and kept in a static
 * AppCommonInfoData that every later call shares. The dependency ids and the cache instance come
 * from a private method and a private field of WebResourceService, reached through reflection on
 * the current instance.
 */
namespace DRANOZA.Alvirex.BeldeTo.CRM2019
{
  using DRANOZA.Alvirex.Library.BeldeTo.Attributes;
  using Microsoft.Crm;
  using Microsoft.Crm.BusinessEntities;
  using Microsoft.Crm.Caching;
  using Microsoft.Crm.ObjectModel;
  using Microsoft.Xrm.Sdk.Metadata.Query;
  using Microsoft.Xrm.Sdk.Metadata;
  using Microsoft.Xrm.Sdk.Messages;
  using Microsoft.Xrm.Sdk.Query;
  using Microsoft.Xrm.Sdk;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Reflection;
  using System.Web.Configuration;

  [Rider]
  public class BeldeTo_WebResources_AppCommonResX
  {
    /// <summary>
    /// Filled once on first use and never reset, so whatever the three lookups return, null
    /// included, is kept for the life of the process.
    /// </summary>
    public static AppCommonInfoData appCommonData;

    private static AppCommonInfoData GetAppCommonInfoData(ExecutionContext context)
    {
        if (appCommonData == null)
        {
            var webResourceInfoCache = WebResourceInfoCache.Instance();

            appCommonData =
            new AppCommonInfoData
            {
                _1065 = webResourceInfoCache.GetWebResourceInfoByName("AppCommon/Localization/Languages/AppCommon.1065.resx", context),
                _1025 = webResourceInfoCache.GetWebResourceInfoByName("AppCommon/Localization/Languages/AppCommon.1025.resx", context),
                _1033 = webResourceInfoCache.GetWebResourceInfoByName("AppCommon/Localization/Languages/AppCommon.1033.resx", context),
            };
        }

        return appCommonData;
    }

    [Rider("Microsoft.Crm.ObjectModel.WebResourceService.GetDependentResxWebResources")]
    public IEnumerable<IWebResourceInfo> GetDependentResxWebResources(ExecutionContext context, Guid webResourceId)
    {
        // Invoking with this as the target requires the running instance to be a
        // WebResourceService. A null result skips all the work, and the method then returns null
        // rather than an empty sequence.
        var requiredComponentsForWebResource = (List<Guid>)typeof(WebResourceService).GetMethod("GetRequiredComponentsForWebResource",
          BindingFlags.Instance | BindingFlags.NonPublic)
          .Invoke(this, new object[] { context, webResourceId });

        if (requiredComponentsForWebResource != null) {

            var webResourceInfoCache = (WebResourceInfoCache)typeof(WebResourceService).GetField("_webResourceInfoCache",
              BindingFlags.Instance | BindingFlags.NonPublic)
              .GetValue(this);

            var data = GetAppCommonInfoData(context);

            var dd = webResourceInfoCache.GetWebResourceInfoByIds(requiredComponentsForWebResource, 12, context);

            // Both resources must be known. For dependencies {A, R1033} the result becomes {A,
            // R1033, R1065}, while a list that already holds R1065 is returned as it is, so no
            // duplicate is added.
            if(data != null && data._1033 != null && data._1065 != null && dd.Any(x => x.WebResourceId == data._1033.WebResourceId) &&
              !dd.Any(x => x.WebResourceId == data._1065.WebResourceId)) {

                // ToList builds a new list, so the sequence returned by the cache is left
                // unmodified.
                var ff = dd.ToList();
                ff.Add(data._1065);
                dd = ff;
            }

            return dd;
        }

      return null;
    }
  }

  public class AppCommonInfoData
    {
        public IWebResourceInfo _1065 { get; set; }
        public IWebResourceInfo _1033 { get; set; }
        public IWebResourceInfo _1025 { get; set; }
    }
}
