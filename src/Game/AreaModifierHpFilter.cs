/*
 * Orders entities by the hp of their Target component, highest first when m_Descendent is set;
 * entities without a Target are dropped, so an ascending filter with an amount of 2 keeps the two
 * lowest-hp entities.
 */
using System.Linq;
using Data;
namespace Game
{
  public class AreaModifierHpFilter : AreaModifierFilter, IDataBind
  {
    protected override System.Collections.Generic.IEnumerable<Entity> Filter(System.Collections.Generic.IEnumerable<Entity> entity)
    {
      var targets = from e in entity
                    let t = e.GetComponent<Target>()
                    where t
                    select t;

      if (m_Descendent)
      {
        targets = targets.OrderByDescending(t => t.hp);
      }
      else
      {
        targets = targets.OrderBy(t => t.hp);
      }

      return targets.Select(t => t.entity);
    }
  }
}
