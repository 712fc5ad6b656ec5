/*
 * Serializable database record for one entity definition: name, bind key, id, rarity, minimum
 * sector and a list of named properties. LoadPropertiesFromEntity loads the bound Entity from
 * Resources and asks each IDataBind component on it for its property definitions. It merges them
 * into the list by name through ImportProperty, adding missing entries and updating existing ones
 * but never removing any. Every Resources path is built from "Entities/", the folder returned by
 * GetEntityResourcesPath and the bind key, so subclasses change only that folder.
 */
using System.Collections.Generic;
using Game;
using UnityEngine;

namespace Data {
    /// <summary>
    /// Base class for entities definition in the database.
    /// </summary>
    [System.Serializable]
    public class PropertyProvider {
		#region Attributes

		// Preview card data
		[SerializeField]
		private string m_Name;
        [SerializeField]
        private string m_EntityBind;
        [SerializeField]
        private int m_Id;
        [SerializeField]
        private RarityType m_Rarity;
        [SerializeField]
        private SectorType m_MinNeededSector;
        [SerializeField]
		private List<DataProperty> m_Properties = new List<DataProperty>();

		/// <summary>
		/// Has no SerializeField, so Unity does not persist it; it is a reusable buffer for the
		/// components found on the last load, cleared at the start of each load so it stays empty
		/// when the entity is missing.
		/// </summary>
		private List<IDataBind> m_LastImport = new List<IDataBind>();

		#endregion

		#region Properties

		public string name { get { return m_Name; } }
        public string entityBind { get { return m_EntityBind; } }
        public int id { get { return m_Id; } }
        public RarityType rarity { get { return m_Rarity; } set { m_Rarity = value; } }
        public SectorType minNeededSector { get { return m_MinNeededSector; } }

        #endregion

        #region Methods

        /// <summary>
        /// Linear search that returns the first non-null property whose name matches exactly, or
        /// null when none does.
        /// </summary>
        public DataProperty GetProperty( string name ) {
			for( int i = 0; i < m_Properties.Count; ++i ) {
				if( m_Properties[i] != null && m_Properties[i].name == name )
					return m_Properties[i];
			}

			return null;
		}

		protected void ImportProperty( string name ) {
			DataProperty property = GetProperty( name );
			if( property == null )
				m_Properties.Add( new DataProperty( name ) );
		}

		protected void ImportProperty( PropertyDefinition pd ) {
			DataProperty property = GetProperty( pd.name );
			if( property == null )
				m_Properties.Add( new DataProperty( pd ) );
			else
				property.UpdateType( pd );
		}

		/// <summary>
		/// When no property has this name the passed instance itself is stored, so later changes
		/// through either reference are shared.
		/// </summary>
		protected void ImportProperty( DataProperty property ) {
			DataProperty inDBProp = GetProperty( property.name );
			if( inDBProp != null )
				inDBProp.TransferValues( property );
			else
				m_Properties.Add( property );
        }

		public void LoadPropertiesFromEntity() {
			Entity entity = Load();
			m_LastImport.Clear();
			if( entity == null ) {
				Debug.LogWarning( "Couldn't load ./Entities/" + GetEntityResourcesPath() + "/" + m_EntityBind );
				return;
			}

			entity.GetComponents( m_LastImport );
			for( int i = 0; i < m_LastImport.Count; ++i ) {
				if( m_LastImport[i] != null ) {
					foreach( PropertyDefinition pd in m_LastImport[i].ExportProperties() )
						ImportProperty( pd );
				}
			}
        }

        public virtual string GetEntityResourcesPath() {
			return "Default";
		}

		// Resource methods
		public Entity Load() {
			return Resources.Load<Entity>( "Entities/" + GetEntityResourcesPath() + "/" + m_EntityBind );
		}

		public Model LoadModel() {
			return Resources.Load<Model>( "Entities/" + GetEntityResourcesPath() + "/Models/" + m_EntityBind );
		}

		public CardRenderer LoadRender() {
			return Resources.Load<CardRenderer>( "Entities/" + GetEntityResourcesPath() + "/Renders/" + m_EntityBind );
		}

		public CardRenderer LoadDetailRender() {
			return Resources.Load<CardRenderer>( "Entities/" + GetEntityResourcesPath() + "/DetailRenders/" + m_EntityBind );
		}

		public CardRenderer LoadPreviewRender() {
			return Resources.Load<CardRenderer>( "Entities/" + GetEntityResourcesPath() + "/PreviewRenders/" + m_EntityBind );
		}

		#endregion
	}
}
