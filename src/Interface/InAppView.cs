/*
 * Fills one store entry's price label, plus its name and credits labels when those are present,
 * from either of two product types. Each overload leaves the labels untouched when given null.
 */
using UnityEngine;
using UnityEngine.UI;
using Data;
using Core;
using Game;

namespace Interface
{
    public class InAppView : MonoBehaviour
    {    
        [SerializeField] Text m_LblPrice;        
        [SerializeField] Text m_ItemName;
        [HeaderAttribute("Optional")]
        [SerializeField] Text m_CreditsAmount;
       
        /// <summary>
        /// Builds the price from defaultPrice with a fixed EUR suffix and no space, so 4.99 shows
        /// as 4.99EUR. The name is localized from locKey.
        /// </summary>
        public void InitStoreItem(StoreCrateProduct aProduct)
        {
            if(aProduct != null)
            {   
                m_LblPrice.text = aProduct.defaultPrice.ToString() + "EUR";
                // The name and credits labels are null-checked so the view also works without
                // them; the price label is always written.
                if(m_ItemName != null)
                {
                    m_ItemName.text = Language.Get(aProduct.locKey);
                }
                if(m_CreditsAmount != null)
                {
                    m_CreditsAmount.text = Language.Get("PRICE");
                }
            }
        }

        public void InitStoreItem(RecoveryInAppProduct anItem)
        {
            if(anItem != null)
            {
                // Here the currency string comes from the product itself, again with no separator.
                // The name is localized from productCode rather than from a loc key.
                m_LblPrice.text = anItem.price.ToString() + anItem.currency;                
                if(m_CreditsAmount != null)
                {
                    m_CreditsAmount.text = Language.Get("PRICE");
                }
                if(m_ItemName != null)
                {
                    m_ItemName.text = Language.Get(anItem.productCode);
                }
            }
        }
    }
}
