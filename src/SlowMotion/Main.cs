/*
 * Attaches the slow-motion behaviour when a campaign game starts. Other game types get nothing.
 */
using SlowMotion.Behaviours;
using TaleWorlds.Core;
using TaleWorlds.CampaignSystem;
using TaleWorlds.MountAndBlade;

namespace SlowMotion
{
    public class Main : MBSubModuleBase
    {
        protected override void OnSubModuleLoad()
		{

        }

        protected override void OnGameStart(Game game, IGameStarter gameStarterObject)
		{
            // The cast below only holds for campaign starts, which is why the type check comes
            // first.
            if (game.GameType is Campaign)
            {
                var gameInitializer = (CampaignGameStarter)gameStarterObject;
                AddBehaviors(gameInitializer);
            }
        }

        private void AddBehaviors(CampaignGameStarter gameInitializer)
        {
            gameInitializer.AddBehavior(new SlowMotionBehavior());
        }
    }
}
