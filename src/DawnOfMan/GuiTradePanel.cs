using System.Collections.Generic;
using UnityEngine;
using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// The offer of a main trader: its products with their amounts, its commission and the price, a
    /// trade button and a close button. The trader takes one of the settlement's goods for each
    /// product unit, plus its commission.
    /// </summary>
    public class GuiTradePanel
    {
        private GuiPanel mPanel;
        private Trader mTrader;
        private int mPrice;

        public GuiTradePanel(Trader trader, VoidCallback onCloseCallback)
        {
            mTrader = trader;
            EntityAmounts products = trader.getTradeProducts();

            GuiGridLayout productLayout = new GuiGridLayout(5);
            productLayout.setBackground(SkinTexture.BoxLayout, BackgroundType.Mosaic);
            int units = 0;
            for (int i = 0; i < products.getCount(); i++)
            {
                GuiLabel label = new GuiLabel(products.getType(i).getIcon(), products.getAmount(i).ToString(), GuiElementSize.Medium);
                label.setTooltip(products.getType(i).getName());
                label.setTextColor(GuiSettings.Instance.TextColor);
                productLayout.add(label);
                units += products.getAmount(i);
            }
            mPrice = Mathf.CeilToInt(units * (1.0f + trader.getCommissionValue()));

            GuiGridLayout layout = new GuiGridLayout(1);
            layout.setOuterMargin(0);
            layout.add(productLayout);
            layout.add(createLabel(StringList.get("trade_commission", Mathf.RoundToInt(trader.getCommissionValue() * 100) + "%")));
            layout.add(createLabel(StringList.get("trade_price", mPrice.ToString())));
            layout.add(new GuiModifier(new GuiButton(GlobalResources.getIcon(Icon.Trade), StringList.get("tooltip_trade"), GuiElementSize.Medium, trade),
                                       GuiSettings.Instance.ButtonIconColor,
                                       ColorModifierType.ContentColor));

            mPanel = GuiManager.Instance.createPanel(layout, StringList.get("panel_trade"), AlignmentFlags.None, GuiPanelFlags.CloseButton);
            mPanel.setOnCloseCallback(onCloseCallback);
        }

        private GuiLabel createLabel(string text)
        {
            GuiLabel label = new GuiLabel(text, GuiElementSize.Medium);
            label.setTextColor(GuiSettings.Instance.TextColor);
            return label;
        }

        private void trade()
        {
            // The goods: unlocked resources of the player that no being is holding, paid in the
            // order they are found.
            EntityManager entityManager = EntityManager.CurrentInstance;
            List<Resource> goods = new List<Resource>();
            foreach (Entity entity in entityManager.getEntities())
            {
                Resource resource = entity as Resource;
                if (resource != null && resource.getTeam() == Team.Player && !resource.isLocked() && !(resource.getParent() is Being))
                {
                    goods.Add(resource);
                }
            }
            if (goods.Count < mPrice)
            {
                GuiManager.Instance.showToast(StringList.get("trade_not_enough_goods"));
                return;
            }
            for (int i = 0; i < mPrice; i++)
            {
                entityManager.destroyPhysicalEntity(goods[i]);
            }

            EntityAmounts products = mTrader.getTradeProducts();
            for (int i = 0; i < products.getCount(); i++)
            {
                EntityType type = products.getType(i);
                if (type is TechType)
                {
                    entityManager.unlockTech((TechType)type);
                }
                else
                {
                    for (int n = 0; n < products.getAmount(i); n++)
                    {
                        entityManager.spawn(type, new EntityParameters(mTrader.getPosition(), Team.Player));
                    }
                }
            }

            mTrader.onTradeCompleted();
            destroy();
        }

        /// <summary>
        /// Done (it traded or gave up), dead or removed: the panel is closed then.
        /// </summary>
        public bool isTraderGone()
        {
            return mTrader.isDone() || mTrader.isDead() || mTrader.isDestroyed();
        }

        public void setVisible(bool visible)
        {
            mPanel.setVisible(visible);
        }

        /// <summary>
        /// Removes the panel, which runs the close callback given at construction.
        /// </summary>
        public void destroy()
        {
            GuiManager.Instance.removePanel(mPanel);
        }
    }
}
