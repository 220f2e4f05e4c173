/*
 * Creates a single Player object that owns the game's subsystems and registers itself with
 * ProfileManager. It saves the global hype and band name. Other classes reach the subsystems
 * through Player.Instance.
 */
using System;
using System.Collections;
using UnityEngine;
using MiniJSON;

public class Player : MonoBehaviour, IProfileData
{
		private static Player instance;

		/// <summary>
		/// The first access creates a "Player" GameObject and runs Init; later accesses return the
		/// stored object.
		/// </summary>
		public static Player Instance {
				get {
						if (instance == null) {
								instance = new GameObject ("Player").AddComponent<Player> ();
								instance.Init ();
						}

						return instance;
				}
		}
	
		public Calendar calendar;
		public Bank bank;
		public Merch merch;
		public Map map;
		public LogBook logBook;
		public Gear gear;
		public Studio studio;
		public Consultant consultant;
		public Reports reports;
        public AchievementHandler achievementHandler;
		public PerformanceHistory performanceHistory;
        public FacebookSharer facebook;
        public TwitterSharer twitter;

		public float GlobalHype = 0;

        public string SaveDataKey {
				get {
						return "Player";
				}
		}

        public Town HomeTown {
				get {
						return map.HomeTown;
				}
		}

		private string bandName;
		public string BandName {
				get {
						return bandName;
				}
				set {
						bandName = value;
						ProfileManager.Save ();
				}
		}

		private void Init ()
		{
				// Calendar is a plain object that registers itself in its constructor, while the
				// MonoBehaviour subsystems are added as components on this GameObject.
				calendar = new Calendar ();
				map = this.gameObject.AddComponent<Map> ();
				bank = this.gameObject.AddComponent<Bank> ();
				merch = this.gameObject.AddComponent<Merch> ();
				logBook = this.gameObject.AddComponent<LogBook> ();
				consultant = this.gameObject.AddComponent<Consultant> ();
				gear = new Gear ();
				studio = new Studio ();
				reports = new Reports ();
				performanceHistory = new PerformanceHistory ();
				achievementHandler = new AchievementHandler ();
			    facebook = new FacebookSharer();
                twitter = new TwitterSharer();
				// Studio is constructed first and then initialised separately.
				studio.Init ();

				ProfileManager.AddProfileData (this);
				// Tour data gets its own profile entry, with no field on Player.
				ProfileManager.AddProfileData (new TourProfileData ());
		}

        public string GetBandNameWithDefaultName(string bandNameReplace)
        {
            // An empty name, which is what a profile reset sets, returns the supplied replacement.
            if (bandName.Length < 1)
            {
                return bandNameReplace;
            }
            return bandName;
        }

		public void ResetProfileData ()
		{
				GlobalHype = 0;
				// Goes through the setter, so a reset also saves the profile.
				BandName = String.Empty;
		}
	
		public object CollectSaveData ()
		{
				// Written as [GlobalHype, BandName]; ReadSaveData reads these same positions.
				return new object[] { 
						GlobalHype,
						BandName
				};
		}
	
		public void ReadSaveData (object jsonObject)
		{
				if (jsonObject is IList) {
						IList values = jsonObject as IList;
						GlobalHype = Json.Single (values [0]);
						BandName = values [1] as String;
			} else {
				// A bare number is read as the hype alone, and the band name is cleared.
				GlobalHype = Json.Single(jsonObject);
				BandName = String.Empty;
			}
		}
}
