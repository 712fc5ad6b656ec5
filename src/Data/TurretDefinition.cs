/*
 * Entity definition whose resources load from the "Entities/Turrets" folder.
 */
namespace Data {

    [System.Serializable]
    public class TurretDefinition : PropertyProvider {


        #region Methods

        public override string GetEntityResourcesPath() {
            return "Turrets";
        }
        #endregion

    }
}
