/*
 * Tracks a town's live state: fans, fatigue, hometown flag, running ad campaigns and which ad
 * types have ever been used. Fixed facts come from TownData. Hype is built from fans across the
 * map, running ads and the last recorded single. Max attendance is that hype plus local fans,
 * reduced by fatigue. Most setters save the profile, and ToJson and FromJson use one positional
 * array layout.
 */
using System;
using System.Collections;
using MiniJSON;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class Town
{
		public const float NEIGHBOR_MAX_DIST = 0.7f;
		public TownData Data;
	
		public bool Visited;

		private int fans;
		private int fatigue;
		private int pendingFatigue;
		
		public int Population { get { return Data.Population; } }
		public Vector2 Coordinates { get { return Data.Coordinates; } }
		public Vector2 PinCoordinates { get { return Data.PinCoordinates; } }
		public float Latitude { get { return Data.Latitude; } }
		public float Longitude { get { return Data.Longitude; } }
		public Map.ProvinceNames Province { get { return Data.Province; } }
		public string Name { get { return Data.Name; } }
		/// <summary>
		/// Joins the province enum name and the town name with "::".
		/// </summary>
		public string UniqueName { get { return string.Format("{0}::{1}", Province, Name); } }

        /// <summary>
        /// Holds at most one running campaign per ad type.
        /// </summary>
        private Dictionary<Promotion.AdType, AdCampaign> adCampaigns = new Dictionary<Promotion.AdType, AdCampaign>();  ///存储当前举办战役
        /// <summary>
        /// Set to true by SetAdvertising and not cleared anywhere in this class.
        /// </summary>
        public Dictionary<Promotion.AdType, bool> AdCampaignHasExisted = new Dictionary<Promotion.AdType, bool>();       ///历史战役信息
        public ICollection<AdCampaign> AdCampaigns
        {
            get
            {
                return adCampaigns.Values;
            }
        }

        private bool isHomeTown;

		public Town(TownData data)
		{
				Data = data;
                this.fans = 0;
                this.isHomeTown = false;
                
                // Filling every AdType here lets ToJson index the dictionary without missing keys.
                foreach (Promotion.AdType adType in Enum.GetValues(typeof(Promotion.AdType)))
                {
                    AdCampaignHasExisted[adType] = false;
                }
		}
		
				
        ///Gets the number of fans in the town.
		public int Fans { 
				get { return fans; }
				set { 
						if (fans != value)
                        {
								// Fans are capped at the population.
								fans = Mathf.Min (value, Population);
								FansLabel.FansChanged ();
                                ProfileManager.Save();
                                if (IsHomeTown)
                                {
                                    HomeTownInfo.FansChanged();
                                }
						}
				} 
		}

        ///Maximum attendance for the town
		public int MaxAttendance {
				get { 
						int hype = GetHype () + Fans;
                        // With hype 500, fatigue 300, pending 150 and FatigueAttendanceMin 100:
                        // max(50, min(500, 100)) = 100. Fatigue cannot push attendance below that
                        // minimum unless hype itself is lower.
                        return Mathf.Max(hype - FanFatigue - PendingFatigue, Mathf.Min(hype, ScriptableSingleton<FanSettings>.Instance.FatigueAttendanceMin));
				}
		}

		public int FanFatigue {
				get { return fatigue; }
				set { 
						fatigue = value;
                        ProfileManager.Save();
            }
		}

        public int PendingFatigue
        {
				get { return pendingFatigue; }
				set { 
						pendingFatigue = value; 
						ProfileManager.Save();
				}
		}

		public bool IsHomeTown {
				get { 
						return isHomeTown;
				}
				set {
						if (isHomeTown != value) { 
								isHomeTown = value;
								ProfileManager.Save();
						}
				}
		}

		public bool SubsidizedTravel {
				get { 
						return Data.SubsidizedTravel;
				}

				
		}

		public int GetHype()
		{
            float fanHype =  HypeFromFans();
            float adHype = HypeFromAds();
            // The single's bonus scales with fan hype only, not ad hype.
            float singleHype = HypeFromSingle(fanHype);

            // The sum is floored, so 120.7 becomes 120.
            return Mathf.FloorToInt(fanHype + adHype + singleHype);
        }

        public float HypeFromAds()
        {
            float hypeFromAds = 0;
            // Uses the ForEach extension over the dictionary's key/value pairs.
            adCampaigns.ForEach(x => hypeFromAds += x.Value.HypeBonus);
            return hypeFromAds;
        }

        public float HypeFromFans()
        {
            float provincialFans = Player.Instance.map.FansInProvince(Province);
            float globalFans = Player.Instance.map.GetFans(); 

            float hypeFromFans = 0;
            hypeFromFans += Fans * ScriptableSingleton<Promotion>.Instance.HypeFromFansLocal;
            hypeFromFans += provincialFans * ScriptableSingleton<Promotion>.Instance.HypeFromFansProvincial;
            hypeFromFans += globalFans * ScriptableSingleton<Promotion>.Instance.HypeFromFansGlobal;

            return hypeFromFans;
        }

        private float HypeFromSingle(float fanHype)
        {
            float singleHype = 0;
            if (Player.Instance.studio.newSongRecorded)
            {
                float songQuality = Player.Instance.studio.LastSinglePerformance;
                // With fanHype 200 and quality 0.5, the single adds 100.
                singleHype = fanHype * songQuality;
            }
            return singleHype;
        }

        
        /// <summary>
        /// To the json.
        /// </summary>
        /// <returns>The json.</returns>
        public object ToJson()
		{
            // The layout is [fans, hometown, visited, campaigns, fatigue, pending fatigue, ad
            // history]. The history holds flyers, print, radio and broadcast only, in that order.
            return new object[] { Fans, IsHomeTown, Visited, BuildJsonDictionary(), FanFatigue, PendingFatigue,
                new object[]{ AdCampaignHasExisted[Promotion.AdType.flyers],
                 AdCampaignHasExisted[Promotion.AdType.print],   
                 AdCampaignHasExisted[Promotion.AdType.radio],
                 AdCampaignHasExisted[Promotion.AdType.broadcast]
                 }
            };
		}
        
		/// <summary>
		/// Froms the json.
		/// </summary>
		/// <param name="jsonObject">Json object.</param>
		public void FromJson(object jsonObject)
		{
				IList values = jsonObject as IList;
				// Setting through the properties triggers their notifications and saves during
				// load.
				Fans = Json.Int32 (values[0]);
				IsHomeTown = (bool)values[1];
				Visited = (bool)values[2];
				ReadCustomDictionary (values[3]);
				FanFatigue = Json.Int32 (values[4]);
				PendingFatigue = Json.Int32 (values [5]);

                //以最简单的方式赋值活动战役是否存在过。
                if (values.Count > 6)
                {
                    IList adHistory = values[6] as IList;
                    if (adHistory != null)
                    {
                        AdCampaignHasExisted[Promotion.AdType.flyers] = (bool)adHistory[0];
                        AdCampaignHasExisted[Promotion.AdType.print] = (bool)adHistory[1];
                        AdCampaignHasExisted[Promotion.AdType.radio] = (bool)adHistory[2];
                        AdCampaignHasExisted[Promotion.AdType.broadcast] = (bool)adHistory[3];
                    }
                }
        }

		/// <summary>
		/// Two campaigns give [2, typeA, jsonA, typeB, jsonB], with each type as its int value.
		/// </summary>
		public object BuildJsonDictionary ()
		{
				//store the contents of the advertising collection by storing an array containing N and N * 2 other entries, where each the N set are each a key followed by a value

				List<object> dictContents = new List<object> ();
				dictContents.Add (adCampaigns.Count);
				foreach (KeyValuePair<Promotion.AdType, AdCampaign> kvp in adCampaigns) {
						dictContents.Add ((int)kvp.Key);
						dictContents.Add (kvp.Value.ToJson ());
				}

				return dictContents;
		}

		public void ReadCustomDictionary (object jsonObject) {
				// Replaces any running campaigns before reading.
				adCampaigns = new Dictionary<Promotion.AdType, AdCampaign> ();
				IList dictContents = jsonObject as IList;
				int numCampaigns = Json.Int32 (dictContents [0]);
				// For 2 campaigns this is 5, so i takes 1 and 3, reading pairs at indices 1–2 and
				// 3–4.
				int dictCount = (numCampaigns * 2) + 1;
				for (int i = 1; i < dictCount; i += 2) {
						Promotion.AdType adType = (Promotion.AdType)Json.Int32 (dictContents [i]);
						AdCampaign campaign = AdCampaign.FromJson (dictContents [i + 1]);
						adCampaigns.Add (adType, campaign);
				}
		}

        /// <summary>
        /// Reports whether a campaign of the same ad type is running, and returns it through
        /// oldAdCampaign.
        /// </summary>
        public bool RunningAdCampaign(AdCampaign adCampaign, out AdCampaign oldAdCampaign)
        {
            
            if (adCampaigns.TryGetValue(adCampaign.adType, out oldAdCampaign))
            {
                return true;
            }
            oldAdCampaign = null;
            return false;
        }

        public void SetAdvertising(AdCampaign newAdCampaign)
        {
            AdCampaignHasExisted[newAdCampaign.adType] = true;
            // Replaces any running campaign of the same type.
            adCampaigns[newAdCampaign.adType] = newAdCampaign;
            
            ProfileManager.Save();
        }

        public bool DepleteAdvertising()
        {
            List<Promotion.AdType> toRemove = new List<Promotion.AdType>();

            // Expired types are collected first because removing from a Dictionary while
            // enumerating it throws.
            adCampaigns.ForEach(x => {
                x.Value.Duration--; 
                if (x.Value.Duration < 1) toRemove.Add(x.Key); 
            });


            toRemove.ForEach(x => adCampaigns.Remove(x));

			return (false);
        }

        public void DepleteFatigue()
        {
            // Halves fatigue, but by at least FatigueDecayMin. With fatigue 40 and a minimum of
            // 30, the decay is 30, leaving 10, and adding pending 15 gives 25. Pending fatigue is
            // then moved in and reset to 0.
            int decayAmount = Mathf.Max(FanFatigue/2, ScriptableSingleton<FanSettings>.Instance.FatigueDecayMin);
            if (decayAmount >= FanFatigue)
            {
                FanFatigue = 0;
            }
            else
            {
                FanFatigue -= decayAmount;
            }

            FanFatigue += PendingFatigue;
            PendingFatigue = 0;
        }

        public void SetupHypeMeter(ImageMeter meter)
        {
            // The base is the rating of fan hype plus fans, and the variable part is the
            // attendance rating beyond that. When attendance is lower, the base is lowered to the
            // attendance rating.
            float base_value = HypeMath.ToRating(HypeFromFans() + Fans);
            float variable = HypeMath.ToRating(MaxAttendance) - base_value;

            if (variable < 0)
            {
                base_value += variable;
            }

            float cap_src = HypeMath.ToRating(Population);
            // The cap is the population's rating, aligned by the meter to its image steps.
            float cap_dest = meter.FloorToImageFraction(cap_src, 0.5f);

            meter.SetMeter(base_value, variable, cap_dest, 0.01f);     
        }
        public void SetupHypeMeterWithBonusPromotion(ImageMeter meter, int bonusHype)
        {
            float base_value = HypeMath.ToRating(HypeFromFans() + Fans);
            // Same as SetupHypeMeter, with bonusHype added to the attendance before rating.
            float variable = HypeMath.ToRating(MaxAttendance + bonusHype) - base_value;

            if (variable < 0)
            {
                base_value += variable;
            }

            float cap_src = HypeMath.ToRating(Population); 
            float cap_dest = meter.FloorToImageFraction(cap_src, 0.5f);

            meter.SetMeter(base_value, variable, cap_dest, 0.01f);
        }
}
