/*
 * Empty internal class with only a parameterless constructor and no state.
 */
using Microsoft.Crm.Metadata;

namespace DRANOZA.Alvirex.BeldeTo
{
  internal class DefaultClassSnippet
  {
    public DefaultClassSnippet()
    {
    }
  }
}
