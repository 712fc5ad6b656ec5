using UnityEngine;
using System;
using Game;
using Data;
using UnityEngine.UI;

namespace Interface
{


	//Class for the frigates that are shown in the SpaceShipsOverview lists
	public class FrigateCardOverview : MonoBehaviour {

		//Referene to the ship that is showed in this card
		private FrigateData m_Frigate;
		/// <summary>
		/// Holds the frigate definition after Init, but RenderTurretInfo replaces it with the
		/// selected turret's definition. The stat methods read whichever definition is current.
		/// </summary>
		private PropertyProvider m_Definition;
		/// <summary>
		/// These are the per-level increments for the current definition. Each stat shows base +
		/// increment * playerLvl. When this is null, RefreshUpgradePanel leaves every attribute
		/// view hidden.
		/// </summary>
		private UpgradeAttributeBlock m_UpgradeableAttrib;

		//Visuals of the ship
		[SerializeField]
		private RawImage m_Render;
		[SerializeField]
		private Text m_FrigateLvl;
		[SerializeField] 
		private Text m_FrigateName;
		[SerializeField] 
		private Text m_FrigateDescription;
		[SerializeField]
		private Text m_LblType;
		[SerializeField]
		private Image m_ImgType;

		//List of turrets into the ship
		[Header("Turrets")]
		[SerializeField]
		private Image[] 				m_TurretSetLayout;
		[SerializeField]
		private Button[]				m_TurretBtns;
		private TurretDefinition		m_TurretDef;

		//Ship stats
		[Header("Frigate stats")]
		[SerializeField]
		private CardStat[]				m_Stats;

		//Panel for the upggraded status of the ship
		[Header("Upgrade section")]
		[SerializeField]
		private GameObject				m_UpgradePanel;
		[SerializeField]
		private UpgradeAttributeView[]	m_attributesView;
		[SerializeField]
		private Text					m_UpgradeInfo;
		[SerializeField]
		private Text 					m_UpgradeLvlLbl;

		//Panel for the status of the ship once is unlocked
		[Header("Unlock section")]
		[SerializeField]
		private GameObject				m_UnlockPanel;
		[SerializeField]
		private GameObject				m_ChipsMask;
		[SerializeField]
		private Text					m_CostInChips;

		private Material		m_Material;
		private Material		m_RenderMaterial;
		private CardRenderer    m_FrigateRenderer;

		//Flag to know when we are showing a turret card
		private bool    m_ShowingTurretInfo;


		#region UNITY CALLS

		//In awake we create a new instance of material so the changes in the shaders are just in this card and not the others
		//in the scene
		void Awake(){
			m_RenderMaterial = Instantiate(m_Render.material);
			m_Render.material = m_RenderMaterial;
		}

		#endregion;
		#region OBJECT GENERATION

		//We use this function to show the info of the ship using the frigate data
		public void Init(FrigateData frigate, PlayerType player = PlayerType.Human) {


			//We store the fliagte and the definition
			m_Frigate = frigate;
			m_Definition = Core.Singleton<MenuManager>.instance.GetFrigateDefinition(m_Frigate.frigateId);
			m_UpgradeableAttrib = Game.DataManager.Instance.gameDatabase.GetUpgradesAttributesFromAFrigate(m_Frigate.frigateId);

			//Clean of previous renders of the ship
			if ( m_FrigateRenderer ) {
				// Init runs again on every Refresh, so the previous renderer is removed first.
				// Otherwise each refresh would add another render object under the menu's renders.
				Destroy(m_FrigateRenderer.gameObject);
			}

			//We ask for a detail size render from the battle preview manager and we assign just like the texture of the rendertexture
			//to this fligate
			RenderTexture automaticRender = Core.Singleton<BattlePreviewManager>.instance.GetDetailRender();
			m_Render.texture = automaticRender;
			
            m_FrigateRenderer = Instantiate(m_Definition.LoadDetailRender());
            // Each frigate id gets its own x offset, 100 units apart, shifted by -1000. For
            // example, id 3 sits at x = 300 - 1000 = -700.
            m_FrigateRenderer.transform.position = Vector3.right * (100 * m_Frigate.frigateId) + new Vector3(-1000, 0, 0);
            m_FrigateRenderer.transform.parent = Core.Singleton<MenuManager>.instance.renders.transform;
			// The renderer draws into the same texture the RawImage shows.
			m_FrigateRenderer.UpdateRenderer(automaticRender);
			// A value of 0 shows the render in full colour. It only touches this card's material
			// copy made in Awake.
			m_RenderMaterial.SetFloat("_GrayscaleAmount", 0.0f);

			//We render the text for the name, lvl, description and turret configuration of this ship
			RenderFrigateName();
			RenderType();
			RenderFrigateLvl();
			RenderFrigateDescription();
			RenderFrigateTurretSetLayout();
			FillCardStats();


			//If the frigats is unlocked we show the upgrade panel if not we show the unlock panel
			if ( m_Frigate.unlocked ) {
				RefreshUpgradePanel();
			}
			else {
				ShowUnlockPanel();
			}
		}

		void RefreshUpgradePanel(){
			m_UpgradePanel.SetActive(true);
			m_UnlockPanel.SetActive(false);

			// Levels are shown 1-based and padded to two digits. With playerLvl 4 the label is
			// "05" and the info reads "NAME LVL 05 TO LVL 06".
			m_UpgradeLvlLbl.text = (PlayerManager.Instance.playerLvl + 1).ToString("00");
			m_UpgradeInfo.text = Language.Get("FRIGATE_"+m_Frigate.frigateId).ToUpper() + " LVL " + (PlayerManager.Instance.playerLvl +1).ToString("00") + " TO LVL " + (PlayerManager.Instance.playerLvl+2).ToString("00");

			// All five views are hidden first, so views left over from a definition with more
			// attributes don't stay visible. m_attributesView needs at least five entries.
			for ( int i = 0; i < 5; ++i){
				m_attributesView [i].gameObject.SetActive (false);
			}

			//we set attribute texts depending on upgradeable attrib list from db.
			if (m_UpgradeableAttrib != null) {

				int numAttributes = m_UpgradeableAttrib.attributes.Count;

				// Attribute i is shown in view i, so the definition may list no more attributes
				// than m_attributesView holds.
				for ( int i = 0; i < numAttributes; ++i){
					m_attributesView [i].gameObject.SetActive (true);
					// Each view gets the attribute, its base value from the current definition and
					// the player level.
					m_attributesView [i].Init (m_UpgradeableAttrib.attributes [i], m_Definition.GetProperty(m_UpgradeableAttrib.attributes [i].property).floatValue, PlayerManager.Instance.playerLvl);
				}
			}

		}

		#endregion
		#region UNLOCK PANEL

		void ShowUnlockPanel(){
			m_UpgradePanel.SetActive(false);
			m_UnlockPanel.SetActive(true);

			SetUnlockBtnState();

		}

		public void SetUnlockBtnState(){
		}

		public void UnlockBtnClicked(){
		}

		public void ChipsMaskClicked(){
			// This always plays the error beep and shows the NOT_ENOUGH_CHIPS warning, whatever
			// the current chip count.
			AudioController.Play ("errorBeep");
			Core.Singleton<MenuManager>.instance.ShowWarningMessage(Language.Get("NOT_ENOUGH_CHIPS"),0);
		}

		#endregion;
		#region RENDER STUFF

		//Render the name of the ship with the color depending on the rarity
		private void RenderFrigateName() {

			m_FrigateName.color = Core.Singleton<BattlePreviewManager>.instance.GetRarityColour(m_Definition.rarity);
			m_FrigateName.text = Language.Get("FRIGATE_" + m_Frigate.frigateId).ToUpper();
		}

		//Render the ship type 
		private void RenderType()
		{
			m_LblType.text = Language.Get("FRIGATE");
			m_ImgType.sprite = Core.Singleton<BattlePreviewManager>.instance.GetBigMorphologySprite((int)CardMorphology.Frigate);
		}

		//RENDER THE FRIGATE LVL
		private void RenderFrigateLvl() {
			m_FrigateLvl.color = Core.Singleton<BattlePreviewManager>.instance.GetRarityColour(m_Definition.rarity);
			// The rarity key comes from the enum's numeric value, e.g. rarity 2 reads "RARITY_2".
			// Example result: "LVL 05/" followed by that text.
			m_FrigateLvl.text = "LVL " + (PlayerManager.Instance.playerLvl + 1).ToString("00") +
				"/" + Language.Get("RARITY_" + (int)m_Definition.rarity);
		}

		//Render the frigate description
		private void RenderFrigateDescription(){
			m_FrigateDescription.text = Language.Get("FRIGATE_DESC_"+m_Frigate.frigateId).ToUpper();
		}

		private void RenderFrigateTurretSetLayout() {

			TurretSetLayout	turretLayout = Core.Singleton<MenuManager>.instance.GetTurretSetLayout(m_Frigate.turretLayoutId);

			// Every slot is first reset to sprite 0 and made non-interactive. Only the slots
			// occupied by the layout then get sprite 1 and a clickable button.
			for (int i = 0; i < 5; i++) {
				m_TurretSetLayout[i].sprite = Core.Singleton<BattlePreviewManager>.instance.GetBigTurretTypeSprites(0);
				m_TurretBtns[i].interactable = false;
			}

			foreach (TurretLayout item in turretLayout.turrets) {
				// Layout positions that IndexConversion maps to -1 get no slot on the card.
				int index = IndexConversion(item.GetPositionIndex());

				if (index != -1) {
					m_TurretSetLayout[index].sprite = Core.Singleton<BattlePreviewManager>.instance.GetBigTurretTypeSprites(1);
					m_TurretBtns[index].interactable = true;
				}
			}
		}

		/// <summary>
		/// Maps layout positions to card slot indices: 0→0, 2→1, 3→2, 4→3, 6→4. Positions 1, 5 and
		/// any other value give -1.
		/// </summary>
		private int IndexConversion(int turretPositionIndex) {

			switch (turretPositionIndex) {
				case 0:
					return 0;
				case 2:
				case 3:
				case 4:
					return turretPositionIndex - 1;
				case 6:
					return 4;
				default:
					return -1;
			}


		}

		#endregion;
		#region CARD BUTTONS

		//If we're at the frigate view this button just return to collection, if we're in a turret view we reactive
		//all btns and show the info of the frigate again.
		public void CloseBtnClicked () {
			AudioController.Play ("soundbeep");

			// Renders are cleaned before returning to the collection, so no detail render objects
			// are left behind.
			Core.Singleton<MenuManager>.instance.CameraArtifact();
			Core.Singleton<MenuManager>.instance.CleanRenders();


			Core.Singleton<MenuManager>.instance.ReturnToCollection();
		}

		public void ShowTurretInfo (int turretId)
		{
			AudioController.Play ("soundbeep");
			Core.Singleton<MenuManager>.instance.CameraArtifact ();
			// Further clicks are ignored while a turret is shown. The flag is set before the
			// lookup, so it stays set even when no turret sits at that slot; only HideTurretInfo
			// clears it.
			if (!m_ShowingTurretInfo) {

				m_ShowingTurretInfo = true;

				TurretDefinition turretDef = ExtractTurretDefinitionAtPosition (turretId);

				if (turretDef != null) {
					RenderTurretInfo (turretDef);
				}
			}
		}

		/// <summary>
		/// pos is a card slot index, the same space as IndexConversion's output. Returns the first
		/// turret whose converted position matches, or null if none does.
		/// </summary>
		private TurretDefinition ExtractTurretDefinitionAtPosition (int pos) 
		{


			TurretSetLayout	turretLayout = Core.Singleton<MenuManager>.instance.GetTurretSetLayout(m_Frigate.turretLayoutId);

			foreach (TurretLayout item in turretLayout.turrets) {

				TurretDefinition turretDef = Core.Singleton<MenuManager>.instance.GetTurretDefinition(item.turretId);

				int index = IndexConversion(item.GetPositionIndex());

				if (index != -1) {
					if (index == pos) {
						return turretDef;
					}
				}
			}

			return null;
		}

		private void RenderTurretInfo (TurretDefinition aTurret)
		{
			//Refresh the definition using the turret definition
			m_Definition = aTurret;

			//Clean of previous renders of the ship
			if ( m_FrigateRenderer ) {
				Destroy(m_FrigateRenderer.gameObject);
			}

			//We ask for a detail size render from the battle preview manager and we assign just like the texture of the rendertexture
			//to this fligate
			RenderTexture automaticRender = Core.Singleton<BattlePreviewManager>.instance.GetDetailRender();
			m_Render.texture = automaticRender;

			//Refresh upgradable values
			m_UpgradeableAttrib = Game.DataManager.Instance.gameDatabase.GetUpgradesAttributesFromATurret(aTurret.id);

           m_FrigateRenderer = Instantiate(aTurret.LoadDetailRender());
            // Turrets are spaced 20 units per id from x = -1000. For example, turret id 5 sits at
            // -900.
            m_FrigateRenderer.transform.position = Vector3.right * (20 * aTurret.id) + new Vector3(-1000, 0, 0);
            m_FrigateRenderer.transform.parent = Core.Singleton<MenuManager>.instance.renders.transform;
			m_FrigateRenderer.UpdateRenderer(automaticRender);
			m_RenderMaterial.SetFloat("_GrayscaleAmount", 0.0f);

			//We render the text for the name, description and type of this turret
			m_FrigateName.text = Language.Get("TURRET_"+aTurret.id).ToUpper();
			m_FrigateDescription.text = Language.Get("TURRET_DESC_"+aTurret.id).ToUpper();
			m_LblType.text = Language.Get("TURRET");
			m_ImgType.sprite = Core.Singleton<BattlePreviewManager>.instance.GetBigMorphologySprite ((int)CardMorphology.Turret);

			FillCardStats ();

			//If the frigats is unlocked we show the upgrade panel if not we show the unlock panel
			if ( m_Frigate.unlocked ) {
				RefreshUpgradePanel();
			}
			else {
				ShowUnlockPanel();
			}
		}

        public void OnRenderDown()
        {
            // Requires Init to have run, since the renderer is only created there. Press sets mode
            // true and release sets it false.
            m_FrigateRenderer.ChangeMode(true);
        }

        public void OnRenderUp()
        {
            m_FrigateRenderer.ChangeMode(false);
        }

        public void HideTurretInfo()
		{
			m_ShowingTurretInfo = false;

			// A full Init restores the frigate definition, its upgrade attributes, its render and
			// all texts.
			Refresh (m_Frigate);
		}

		private void Refresh (FrigateData frigate) {
			Init (frigate, PlayerType.Human);
		}


		#endregion;
		#region CARD STAT

		//We reset the stats
		private void ResetStats() {

			for (int i = 0; i < m_Stats.Length; i++) {
				m_Stats[i].gameObject.SetActive(false);
			}
		}

		//Here we fill all the stats
		private void FillCardStats() {
			// Every stat is hidden first and each check re-enables only its own slot. Slot indices
			// are fixed: 0 cost, 1 hp, 2 range, 3 dmg, 4 rate, 5 dps, 9 shield, 10 shield regen.
			// m_Stats needs at least 11 entries.
			ResetStats();
			CheckCostStat();
			CheckHpStat();
			CheckRangeStat();
			CheckDmgStat();
			CheckRateStat();
			CheckDPSStata();
			CheckShieldStat ();
			CheckShieldRegenSpeedStat ();
        }

		private void CheckShieldStat () {
			if (m_Definition.GetProperty("shield") != null) {
				m_Stats[9].gameObject.SetActive(true);
				float shiledValue = m_Definition.GetProperty("shield").floatValue;
				// Base plus per-level increment. For example, shield 100 with increment 10 at
				// playerLvl 3 shows 130.
				shiledValue += m_UpgradeableAttrib.GetAttribute ("shield") * PlayerManager.Instance.playerLvl;
				// Concatenating with string.Empty uses the float's default formatting, so
				// unrounded values show all their digits.
				m_Stats[9].SetStatValue(string.Empty + shiledValue);
			}
			else {
				m_Stats[9].gameObject.SetActive(false);
			}
		}

		private void CheckShieldRegenSpeedStat(){
			if (m_Definition.GetProperty("shield_regen_speed") != null) {
				m_Stats[10].gameObject.SetActive(true);
				float shiledValue = m_Definition.GetProperty("shield_regen_speed").floatValue;
				shiledValue += m_UpgradeableAttrib.GetAttribute ("shield_regen_speed") * PlayerManager.Instance.playerLvl;
				m_Stats[10].SetStatValue(string.Empty + shiledValue);
			}
			else {
				m_Stats[10].gameObject.SetActive(false);
			}
		}

		private void CheckAreaProtectTimeStat(){
			if (m_Definition.GetProperty("area_protect_time") != null) {
				m_Stats[11].gameObject.SetActive(true);
				float areaProtectTime = m_Definition.GetProperty("area_protect_time").floatValue;
				areaProtectTime += m_UpgradeableAttrib.GetAttribute ("area_protect_time") * PlayerManager.Instance.playerLvl;
				m_Stats[11].SetStatValue(string.Empty + areaProtectTime);
			}
			else {
				m_Stats[11].gameObject.SetActive(false);
			}
		}

		private void CheckAreaDmgStat(){
			if (m_Definition.GetProperty("area_dmg") != null) {
				m_Stats[12].gameObject.SetActive(true);
				float areaProtectDmg = m_Definition.GetProperty("area_dmg").floatValue;
				areaProtectDmg += m_UpgradeableAttrib.GetAttribute ("area_dmg")* PlayerManager.Instance.playerLvl;
				m_Stats[12].SetStatValue(string.Empty + areaProtectDmg);
			}
			else {
				m_Stats[12].gameObject.SetActive(false);
			}
		}

		private void CheckAreaTimesStat(){
			if (m_Definition.GetProperty("area_times") != null) {
				m_Stats[13].gameObject.SetActive(true);
				// area_times is read as an int and widened to float before the level bonus is
				// added.
				float areaProtectTimes = m_Definition.GetProperty("area_times").intValue;
				areaProtectTimes += m_UpgradeableAttrib.GetAttribute ("area_times")* PlayerManager.Instance.playerLvl;
				m_Stats[13].SetStatValue(string.Empty + areaProtectTimes);
			}
			else {
				m_Stats[13].gameObject.SetActive(false);
			}
		}

		private void CheckAreaLifeTimeStat(){
			if (m_Definition.GetProperty("area_lifetime") != null) {
				m_Stats[14].gameObject.SetActive(true);
				float areaLifetime = m_Definition.GetProperty("area_lifetime").floatValue;
				areaLifetime += m_UpgradeableAttrib.GetAttribute ("area_lifetime")* PlayerManager.Instance.playerLvl;
				m_Stats[14].SetStatValue(string.Empty + areaLifetime);
			}
			else {
				m_Stats[14].gameObject.SetActive(false);
			}
		}

		//Show the cost value with the current value in the collection
		private void CheckCostStat() {
			if (m_Definition.GetProperty("cost") != null) {
				m_Stats[0].gameObject.SetActive(true);
				float costValue = m_Definition.GetProperty("cost").floatValue;
				costValue += m_UpgradeableAttrib.GetAttribute("cost")*PlayerManager.Instance.playerLvl;
				m_Stats[0].SetStatValue(string.Empty + costValue);
			}
			else {
				m_Stats[0].gameObject.SetActive(false);
			}
		}

		//Calculate the dps of the ship with the current values
		private void CheckDPSStata() {
			if (m_Definition.GetProperty("dmg") != null && m_Definition.GetProperty("rate")  != null) {

				float damageValue = m_Definition.GetProperty("dmg").floatValue;
				damageValue += m_UpgradeableAttrib.GetAttribute("dmg") * PlayerManager.Instance.playerLvl;

				float rateValue = m_Definition.GetProperty("rate").floatValue;
				rateValue += m_UpgradeableAttrib.GetAttribute("rate") * PlayerManager.Instance.playerLvl;

				// Rate is treated as seconds between shots, and both get the level bonus here. For
				// example, dmg 20 at rate 0.5 gives 40 DPS. The result is rounded to two decimals.
				float realRateValue = 1.0f / rateValue;
				float dpsValue = realRateValue * damageValue;

				m_Stats[5].gameObject.SetActive(true);
				m_Stats[5].SetStatValue(Math.Round(dpsValue, 2).ToString());
			}
			else {
				m_Stats[5].gameObject.SetActive(false);
			}
		}

		//Show the hp value with the current value in the collection
		private void CheckHpStat() {
			if (m_Definition.GetProperty("hp") != null) {
				m_Stats[1].gameObject.SetActive(true);
				float hpValue = m_Definition.GetProperty("hp").floatValue;
				hpValue += m_UpgradeableAttrib.GetAttribute("hp") * PlayerManager.Instance.playerLvl;
				m_Stats[1].SetStatValue(string.Empty + hpValue);
			}
			else {
				m_Stats[1].gameObject.SetActive(false);
			}
		}

		//Show the range value with the current value in the collection
		private void CheckRangeStat() {
			if (m_Definition.GetProperty("range") != null) {
				m_Stats[2].gameObject.SetActive(true);
				float rangeValue = m_Definition.GetProperty("range").floatValue;
				rangeValue += m_UpgradeableAttrib.GetAttribute("range") * PlayerManager.Instance.playerLvl;
				m_Stats[2].SetStatValue(string.Empty + rangeValue);
			}
			else {
				m_Stats[2].gameObject.SetActive(false);
			}
		}

		//YA NO ESTA
		private void CheckWeaponTypeStat() {
			m_Stats[7].gameObject.SetActive(false);
		}

		//Show the damage value with the current value in the collection
		private void CheckDmgStat() {
			if (m_Definition.GetProperty("dmg") != null) {
				m_Stats[3].gameObject.SetActive(true);
				float dmgValue = m_Definition.GetProperty("dmg").floatValue;
				dmgValue += m_UpgradeableAttrib.GetAttribute("dmg") * PlayerManager.Instance.playerLvl;
				string statValue = string.Empty + dmgValue;
				if (m_Definition.GetProperty("ramp_max_dmg") != null) {
					float maxDmgValue = m_Definition.GetProperty("ramp_max_dmg").floatValue;
					maxDmgValue += m_UpgradeableAttrib.GetAttribute("ramp_max_dmg") * PlayerManager.Instance.playerLvl;
					// A ramp weapon shows its damage as "min-max". For example, dmg 10 and
					// ramp_max_dmg 25 show "10-25".
					statValue += "-" + maxDmgValue;
				}
				m_Stats[3].SetStatValue(statValue);
			}
			else {
				m_Stats[3].gameObject.SetActive(false);
			}
		}

		//Show the rate value with the current value in the collection
		private void CheckRateStat() {
			if (m_Definition.GetProperty("rate") != null) {
				m_Stats[4].gameObject.SetActive(true);
				float rateValue = m_Definition.GetProperty("rate").floatValue;
				rateValue += m_UpgradeableAttrib.GetAttribute("rate") * PlayerManager.Instance.playerLvl;
				m_Stats[4].SetStatValue(string.Empty + rateValue);
			}
			else {
				m_Stats[4].gameObject.SetActive(false);
			}
		}

		//YA NO ESTA
		private void CheckSpeedStat() {
			if (m_Definition.GetProperty("speed") != null) {
				m_Stats[6].gameObject.SetActive(true);
				float speedValue = m_Definition.GetProperty("speed").floatValue;
				speedValue += m_UpgradeableAttrib.GetAttribute("speed") * PlayerManager.Instance.playerLvl;
				m_Stats[6].SetStatValue(string.Empty + speedValue);
			}
			else {
				m_Stats[6].gameObject.SetActive(false);
			}
		}

		//YA NO ESTA
		private void CheckProjectileSpeedStat() {
			if (m_Definition.GetProperty("projectile_speed") != null) {
				m_Stats[8].gameObject.SetActive(true);
				float speedValue = m_Definition.GetProperty("projectile_speed").floatValue;
				speedValue += m_UpgradeableAttrib.GetAttribute("projectile_speed") * PlayerManager.Instance.playerLvl;
				m_Stats[8].SetStatValue(string.Empty + speedValue);
			}
			else {
				m_Stats[8].gameObject.SetActive(false);
			}
		}

		#endregion;
	}
}
