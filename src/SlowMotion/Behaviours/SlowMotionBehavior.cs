/*
 * Adds a slow-motion control to campaign missions, driven by a configured key. RegisterEvents
 * first reads Config.xml into the three settings fields, then uses the mode setting to subscribe
 * exactly one of the two tick handlers to mission ticks. On every tick that handler applies the
 * configured factor to the current scene and turns the scene's slow-motion mode on or off from the
 * key state. If the config cannot be read, the field defaults stay in effect.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using TaleWorlds.MountAndBlade;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.InputSystem;

namespace SlowMotion.Behaviours
{
    class SlowMotionBehavior : CampaignBehaviorBase
    {
        /// <summary>
        /// Defaults used when Config.xml is missing or unreadable; smKey is cast to InputKey on
        /// each tick.
        /// </summary>
        private string smToggle = "false";
        private float smFactor = 0.5f;
        private int smKey = 47;

        private bool slowMotion = false;
        private bool slowMo = false;

        public override void RegisterEvents()
        {
            // The config must load before the branch below, because smToggle decides which handler
            // is subscribed; the choice is made once per registration.
            loadConfig();

            // "false" in any case selects hold mode; any other value selects toggle mode.
            if (smToggle.Equals("false", StringComparison.OrdinalIgnoreCase))
            {
                CampaignEvents.MissionTickEvent.AddNonSerializedListener(this, new Action<float>(SlowMotionPress));
                InformationManager.DisplayMessage(new InformationMessage("[Lorvitor's Simple SlowMotion] Loaded SlowMotionPress"));
            }
            else
            {
                CampaignEvents.MissionTickEvent.AddNonSerializedListener(this, new Action<float>(SlowMotionToggle));
                InformationManager.DisplayMessage(new InformationMessage("[Lorvitor's Simple SlowMotion] Loaded SlowMotionToggle"));
            }  
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        // loading the config.xml file
        public void loadConfig()
        {
            XmlDocument doc = new XmlDocument();

            // Goes two directories up from the working directory into Modules\SlowMotion, and the
            // file name is appended below.
            string mypath = Path.GetFullPath(Path.Combine(Directory.GetCurrentDirectory(), "..\\..\\Modules\\SlowMotion"));
            
            try
            {
                doc.Load( mypath + "/Config.xml");
                XmlNode element = doc.DocumentElement;

                // Attributes are read by position, not by name: first the mode, then the factor,
                // then the key, so reordering them in the XML swaps their meanings.
                this.smToggle = element.Attributes[0].InnerText;
                // Commas become dots, so "0,25" parses as 0.25 under the invariant culture.
                this.smFactor = (float)Convert.ToDouble(element.Attributes[1].InnerText.Replace(',', '.'), CultureInfo.InvariantCulture);
                this.smKey = Convert.ToInt32(element.Attributes[2].InnerText);         
            }  
            catch (Exception){
                InformationManager.DisplayMessage(new InformationMessage("[Lorvitor's Simple SlowMotion] Could not load cfg? Did you make a mistake? "));
            }            
        }

        // toggle on hold (hold key -> slowmo, release key -> normal speed)
        public void SlowMotionPress(float dt)
        {
            Mission.Current.Scene.SlowMotionFactor = this.smFactor;

            if (Mission.Current.InputManager.IsKeyPressed((InputKey)this.smKey))
            {
                Mission.Current.Scene.SlowMotionMode = true;
            }

            if (Mission.Current.InputManager.IsKeyReleased((InputKey)this.smKey))
            {
                Mission.Current.Scene.SlowMotionMode = false;
            }
        }

        // toggle (press key -> slowmo, press key again -> normal speed)
        public void SlowMotionToggle(float dt)
        {
            Mission.Current.Scene.SlowMotionFactor = this.smFactor;

            // Each press flips the scene's current mode, so the state is read from the scene
            // rather than from a field.
            if (Mission.Current.InputManager.IsKeyPressed((InputKey)this.smKey))
            {
                if (!Mission.Current.Scene.SlowMotionMode)
                {
                    Mission.Current.Scene.SlowMotionMode = true;
                    slowMotion = true;
                }
                else
                {
                    Mission.Current.Scene.SlowMotionMode = false;
                    slowMotion = false;
                }
            }
        }
    }
}
