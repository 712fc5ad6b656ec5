/*
 * Shows the player's currencies, level and XP, and animates changes to them. Each Increment method
 * starts a coroutine that counts a label or bar toward the new value over one second. The gem and
 * credit animations pass the amount to PlayerManager only after counting finishes. The XP and
 * level bar animations expect PlayerManager to already hold the new values and count up from the
 * old ones.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Game;

namespace Interface
{
    //Contains reference to the objects that render the current state of the game
    public class StatusViewManager : MonoBehaviour
    {
        //--------------------------------
        // Variables
        //--------------------------------
        [Header("Player currencies")]
        [SerializeField]
        private Text m_LblPlayerCoins;
        [SerializeField]
        private Text m_LblPlayerGems;
        [SerializeField]
        private Text m_LblPlayerElixir;
        [SerializeField]
        private Text m_LblPlayerChips;

        [Header("Level Stuff")]
        [SerializeField]
        private Text m_LblPlayerLvl;

        [SerializeField]
        private Text m_LblLvlPoints;

        [SerializeField]
        private Image m_LvlBar;

        //Animated Values
		[Header("FX")]
        [SerializeField]
        private GameObject m_CoinsBlink;
        [SerializeField]
        private GameObject m_GemsBlink;
        
        //XP Animated
        [SerializeField]
        private GameObject m_XpAnim;



        //--------------------------------
        // Methods
        //--------------------------------

        private void Start()
        {
        }

        /// <summary>
        /// Caps the displayed values: above 9999999 coins reads "9999999+" and above 99999 gems
        /// reads "99999+". Gems are written to m_LblPlayerElixir, the same label
        /// GemsNumberAnimation updates.
        /// </summary>
        public void UpdatePlayerCurrencies()
        {
            if(PlayerManager.Instance.playerCoins > 9999999)
            {
                m_LblPlayerCoins.text = "9999999+";
            }
            else
            {
                m_LblPlayerCoins.text = PlayerManager.Instance.playerCoins.ToString();
            }

            if(PlayerManager.Instance.playerGems > 99999)
            {
                m_LblPlayerElixir.text = "99999+";
            }
            else
            {
                m_LblPlayerElixir.text = PlayerManager.Instance.playerGems.ToString();
            }

           
        }

        /// <summary>
        /// Level is shown one-based with two digits (level 0 gives "01"). A nonzero amount animates
        /// the bar and the XP count; zero sets both directly.
        /// </summary>
        public void UpdateLvlAttributes(int amount = 0)
        {
            m_LblPlayerLvl.text = (PlayerManager.Instance.playerLvl + 1).ToString("00");

            if (amount != 0)
            {
                IncrementLvlXp(amount);
                IncrementPlayerXp(amount);
            }
            else
            {
                m_LvlBar.fillAmount = PlayerManager.Instance.GetLvlBarFillLevel();
                m_LblLvlPoints.text = PlayerManager.Instance.lvlPoints.ToString() + " / " + DataManager.Instance.gameDatabase.playerLvlPoints[PlayerManager.Instance.playerLvl];
            }



        }

        /// <summary>
        /// The bar starts at the current fill minus the increment and grows back to the current
        /// fill, e.g. fill 0.6 with increment 0.2 animates from 0.4 to 0.6.
        /// </summary>
        public void IncrementLvlXp(int amount)
        {
            float lvlBarAmount = PlayerManager.Instance.GetLvlIncrementCoef(amount);
            float lvlBaseAmount = PlayerManager.Instance.GetLvlBarFillLevel() - lvlBarAmount;

            StartCoroutine(LevelBarAnimation(1.0f, lvlBaseAmount, lvlBarAmount));
        }

        public void IncrementGems(int gemsAmount)
        {
            StartCoroutine(GemsNumberAnimation(1f, gemsAmount));
        }

        public void IncrementCredits(int creditsAmount)
        {
            StartCoroutine(CreditsNumberAnimation(1f, creditsAmount));
        }

        public void IncrementPlayerXp(int xpAmount)
        {
            StartCoroutine(XpNumberAnimation(1f, xpAmount));
        }

        IEnumerator XpNumberAnimation(float time, float amount)
        {
            float animationTime = 0;


            yield return new WaitForSeconds(0.25f);
            m_XpAnim.SetActive(true);

            float increment = amount / time;
            // lvlPoints already includes the amount, so counting starts from the old value.
            int initValue = PlayerManager.Instance.lvlPoints - (int)amount;


            while(animationTime < time)
            {
                animationTime += Time.deltaTime;
                // Linear count, e.g. old value 100 and amount 50 shows 125 at half the time.
                int nXp = (int)(initValue + amount * (animationTime / time));
                m_LblLvlPoints.text = nXp.ToString() + " / " + DataManager.Instance.gameDatabase.playerLvlPoints[PlayerManager.Instance.playerLvl];

                yield return null;
            }

            // Sets the exact end value, since the last frame's elapsed time may stop short of or
            // pass the target.
            m_LblLvlPoints.text = (initValue + amount) + " / " + DataManager.Instance.gameDatabase.playerLvlPoints[PlayerManager.Instance.playerLvl];
            m_XpAnim.SetActive(false);
        }

        IEnumerator GemsNumberAnimation(float time, float amount)
        {
            float animationTime = 0;

            yield return new WaitForSeconds(0.25f);
            if (amount > 0)
            {
                m_GemsBlink.SetActive(true);
            }

            float increment = amount / time;
            // Counts from the current gem total; the amount is passed to UpdatePlayerGems only
            // after the count finishes.
            int initValue = PlayerManager.Instance.playerGems;

            while(animationTime < time)
            {
                animationTime += Time.deltaTime;                
                int nGems= (int)(initValue + amount * (animationTime / time));
                m_LblPlayerElixir.text = nGems.ToString();

                yield return null;
            }

            m_LblPlayerElixir.text = (initValue + amount).ToString();
            PlayerManager.Instance.UpdatePlayerGems((int)amount);
            m_GemsBlink.SetActive(false);
        }

        IEnumerator CreditsNumberAnimation(float time, float amount)
        {
            float animationTime = 0;

            yield return new WaitForSeconds(0.25f);
            if (amount > 0)
            {
                m_CoinsBlink.SetActive(true);
            }

            float increment = amount / time;
            // Counts from the current coin total; the amount is passed to UpdatePlayerCoins only
            // after the count finishes.
            int initValue = PlayerManager.Instance.playerCoins;

            while(animationTime < time)
            {
                animationTime += Time.deltaTime;                
                int nCoins= (int)(initValue + amount * (animationTime / time));
                m_LblPlayerCoins.text = nCoins.ToString();

                yield return null;
            }

            m_LblPlayerCoins.text = (initValue + amount).ToString();
            PlayerManager.Instance.UpdatePlayerCoins((int)amount);
            m_CoinsBlink.SetActive(false);
        }

        /// <summary>
        /// Fill grows linearly from baseValue by increment over the given time, with no wait at the
        /// start.
        /// </summary>
        IEnumerator LevelBarAnimation(float time, float baseValue, float increment)
        {
            float animationTime = 0;


            while(animationTime < time)
            {
                animationTime += Time.deltaTime;
                m_LvlBar.fillAmount = baseValue + increment * (animationTime/ time);
                yield return null;
            }
        }




    }
}
