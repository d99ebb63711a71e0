/*
 * Lets the player build custom unit types from a base character, edit their stats in UI fields,
 * and keep them across sessions in PlayerPrefs. Awake loads the saved units into the static
 * CustomUnits list, which the other methods read and change. Start fills the character dropdown
 * from bm.UnitLibrary. Picking a base character copies its prefab's CompanyAI stats into the
 * fields; SaveCharacter turns the fields back into a CustomUnit, and LoadUnit does the reverse for
 * a saved one. Saving and deleting refresh BattleMen and the custom dropdown, then rewrite
 * PlayerPrefs through SaveToHd.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
public class UnitCustomize : MonoBehaviour
{
	/// <summary>
	/// Pairs a model shown in the viewer with the index of its entry in bm.UnitLibrary.
	/// </summary>
	[Serializable]
	public class CharacterView
	{
		public GameObject Model;
		public int LibraryId;
	}
	/// <summary>
	/// One saved custom unit. LibraryId indexes bm.UnitLibrary, ViewerId indexes CharactersView,
	/// and ProjId indexes ProjectileList or is -1 for melee.
	/// </summary>
	[Serializable]
	public class CustomUnit
	{
		public int LibraryId;
		public int ViewerId;
		public string Name;
		public int Hp;
		public int Damage;
		public float AttackMult;
		public float MoveMult;
		public bool Ranged;
		public float AttackRange;
		/// <summary>
		/// Stored inverted from the field, so a field of 75 is kept as 0.25.
		/// </summary>
		public float Accuracy;
		public string Projectile;
		public int ProjId;
		/// <summary>
		/// Kept as a fraction, so a field of 30 is stored as 0.3.
		/// </summary>
		public float BlockChance;
		public AudioClip[] gunfire;
	}
	/// <summary>
	/// A projectile choice. Its labels fill ProjectileViewList in list order, so the dropdown value
	/// is an index into ProjectileList.
	/// </summary>
	[Serializable]
	public class ProjectileSel
	{
		public string ProjectileLabel;
		public string ProjectileTag;
		public float MaxRange;
		public AudioClip[] gunfire;
	}
	public List<CharacterView> CharactersView;
	/// <summary>
	/// Shared by every instance and created by LoadFromHd, so it stays null until an Awake has run.
	/// </summary>
	public static List<CustomUnit> CustomUnits;
	/// <summary>
	/// Holds the same list as CustomUnits and is reassigned every frame in Update.
	/// </summary>
	public List<CustomUnit> customUnits;
	public List<ProjectileSel> ProjectileList;
	public static List<ProjectileSel> projectileList;
	public static bool ListMade;
	public TheBattleMaker bm;
	public BattleMenu BattleMen;
	public Dropdown CharacterViewList;
	public Dropdown CustomViewList;
	public Dropdown ProjectileViewList;
	public InputField Health;
	public InputField Damage;
	public InputField AttackRange;
	public InputField AccuracyIn;
	public InputField AttackSpeed;
	public InputField BlockChance;
	public InputField Move;
	public InputField Name;
	public Toggle IsMelee;
	public Toggle IsRanged;
	/// <summary>
	/// Index into CharactersView, not into bm.UnitLibrary.
	/// </summary>
	public int DefaultCharacter = 4;
	public GameObject current;
	private bool Editing;
	private bool UpdateList;
	private void Awake()
	{
		UnitCustomize.projectileList = this.ProjectileList;
		// Must run before the Count check below, because LoadFromHd is what creates CustomUnits.
		this.LoadFromHd();
		this.ProjectileViewList.options = new List<Dropdown.OptionData>();
		for (int i = 0; i < ProjectileList.Count; i++)
		{
			this.ProjectileViewList.options.Add(new Dropdown.OptionData());
			this.ProjectileViewList.options[this.ProjectileViewList.options.Count - 1].text = this.ProjectileList[i].ProjectileLabel;
		}
		this.ProjectileViewList.RefreshShownValue();
		// The BattleMen refresh for loaded units is put off until the first Update through
		// UpdateList.
		if (UnitCustomize.CustomUnits.Count > 0)
		{
			this.UpdateList = true;
		}
	}
	private void Start()
	{
		// Recorded as current so that UpdateCharacterView can hide it on the first change of base
		// character.
		this.current = this.CharactersView[this.DefaultCharacter].Model;
		UnityEngine.Debug.Log(this.CharactersView[this.DefaultCharacter].Model);
		for (int i = 0; i < CharactersView.Count; i++)
		{
			this.CharacterViewList.options.Add(new Dropdown.OptionData());
			// Option i gets the name of the library unit behind CharactersView[i], so the dropdown
			// value indexes CharactersView.
			this.CharacterViewList.options[i].text = this.bm.UnitLibrary[CharactersView[i].LibraryId].UnitName;
		}
		this.CharacterViewList.value = this.DefaultCharacter;
		this.UpdateCustomDrop();
	}
	private void Update()
	{
		this.customUnits = UnitCustomize.CustomUnits;
		// Clamps the fields every frame: Move to at most 10, Damage and AttackRange to at least 0,
		// and Health to at least 1.
		if (float.Parse(this.Move.text) > 10f)
		{
			this.Move.text = string.Empty + 10;
		}
		if (float.Parse(this.Damage.text) < 0f)
		{
			this.Damage.text = string.Empty + 0;
		}
		if (float.Parse(this.AttackRange.text) < 0f)
		{
			this.AttackRange.text = string.Empty + 0;
		}
		if (float.Parse(this.Health.text) < 1f)
		{
			this.Health.text = string.Empty + 1;
		}
		// The range cap depends on the melee toggle. For example, 150 stays as typed for a ranged
		// unit but becomes 10 once melee is on.
		if (!this.IsMelee.isOn)
		{
			if (float.Parse(this.AttackRange.text) > 200f)
			{
				this.AttackRange.text = string.Empty + 200;
			}
		}
		else if (float.Parse(this.AttackRange.text) > 10f)
		{
			this.AttackRange.text = string.Empty + 10;
		}
		// Runs once, on the first frame after Awake found saved units.
		if (this.UpdateList)
		{
			this.BattleMen.AddCustomSection();
			this.BattleMen.RefreshCustomUnits();
			this.UpdateList = false;
		}
	}
	/// <summary>
	/// Swaps the visible model to the selected base character and refills the stat fields from its
	/// prefab's CompanyAI. Name, AttackSpeed and Move are left as they are.
	/// </summary>
	public void UpdateCharacterView()
	{
		this.current.SetActive(false);
		this.CharactersView[this.CharacterViewList.value].Model.SetActive(true);
		this.current = this.CharactersView[this.CharacterViewList.value].Model;
		CompanyAI comp = (CompanyAI)this.bm.UnitLibrary[CharactersView[this.CharacterViewList.value].LibraryId].ArmyPrefab.GetComponent("CompanyAI");
		this.Health.text = string.Empty + comp.UnitHealth;
		this.Damage.text = string.Empty + comp.UnitDamage;
		this.AttackRange.text = string.Empty + comp.UnitAttackRange;
		// The field holds (1 - Accuracy) * 100, so Accuracy 0.25 shows as 75. SaveCharacter and
		// LoadUnit use the same conversion.
		this.AccuracyIn.text = string.Empty + (1f - comp.Accuracy) * 100f;
		this.BlockChance.text = string.Empty + (comp.BlockChance * 100f);
		if (comp.Ranged)
		{
			this.IsRanged.isOn = true;
			this.IsMelee.isOn = false;
			int i = -1;
			// If several entries share the tag, the last one wins. With no match, the projectile
			// dropdown keeps its previous value.
			for (int n = 0; n < this.ProjectileList.Count; n++)
			{
				if (this.ProjectileList[n].ProjectileTag == comp.ProjectileTag)
				{
					i = n;
				}
			}
			if (i >= 0)
			{
				this.ProjectileViewList.value = i;
			}
		}
		else
		{
			this.IsRanged.isOn = false;
			this.IsMelee.isOn = true;
		}
	}
	/// <summary>
	/// Builds a CustomUnit from the fields, then replaces the saved unit with the same name or
	/// appends a new one. With an empty name nothing is built, but the menus, the dropdown and
	/// PlayerPrefs are still refreshed.
	/// </summary>
	public void SaveCharacter()
	{
		if (this.Name.text != string.Empty)
		{
			this.Editing = true;
			UnitCustomize.CustomUnit cu = new UnitCustomize.CustomUnit();
			int newUnit = -1;
			// The loop does not break, so with duplicate names the last match is the one replaced.
			for (int i = 0; i < UnitCustomize.CustomUnits.Count; i++)
			{
				if (UnitCustomize.CustomUnits[i].Name == this.Name.text)
				{
					newUnit = i;
				}
			}
			cu.LibraryId = this.CharactersView[this.CharacterViewList.value].LibraryId;
			cu.ViewerId = this.CharacterViewList.value;
			cu.Name = this.Name.text;
			// Health and Damage are parsed as int, while the other stats allow decimals.
			cu.Hp = int.Parse(this.Health.text);
			cu.Damage = int.Parse(this.Damage.text);
			cu.AttackMult = float.Parse(this.AttackSpeed.text);
			cu.MoveMult = float.Parse(this.Move.text);
			cu.BlockChance = float.Parse(this.BlockChance.text) / 100f;
			cu.Ranged = this.IsRanged.isOn;
			cu.AttackRange = float.Parse(this.AttackRange.text);
			// Reverses the display conversion, so a field of 75 gives Accuracy 0.25.
			cu.Accuracy = 1f - float.Parse(this.AccuracyIn.text) / 100f;
			if (cu.Ranged)
			{
				cu.Projectile = this.ProjectileList[this.ProjectileViewList.value].ProjectileTag;
				cu.ProjId = this.ProjectileViewList.value;
				cu.gunfire = this.ProjectileList[cu.ProjId].gunfire;
			}
			else
			{
				UnityEngine.Debug.Log("not ranged");
				cu.Projectile = string.Empty;
				// -1 is what SaveToHd writes for a melee unit and what LoadFromHd reads back as
				// melee.
				cu.ProjId = -1;
			}
			if (newUnit != -1)
			{
				UnitCustomize.CustomUnits[newUnit] = cu;
			}
			else
			{
				UnitCustomize.CustomUnits.Add(cu);
			}
		}
		this.BattleMen.AddCustomSection();
		this.BattleMen.RefreshCustomUnits();
		this.UpdateCustomDrop();
		SaveToHd();
	}
	/// <summary>
	/// Option 0 is a "None" entry, so option i+1 is CustomUnits[i]. Other methods subtract 1 from
	/// the dropdown value to index the list.
	/// </summary>
	public void UpdateCustomDrop()
	{
		this.CustomViewList.ClearOptions();
		this.CustomViewList.options.Add(new Dropdown.OptionData());
		this.CustomViewList.options[0].text = "None";
		// Language 1 replaces the None label with its translation.
		if (Languages.SelectedLanguage == 1)
		{
			this.CustomViewList.options[0].text = "无";
		}
		for (int i = 0; i < UnitCustomize.CustomUnits.Count; i++)
		{
			this.CustomViewList.options.Add(new Dropdown.OptionData());
			this.CustomViewList.options[i + 1].text = UnitCustomize.CustomUnits[i].Name;
		}
		this.CustomViewList.RefreshShownValue();
	}
	/// <summary>
	/// Fills the fields from the unit chosen in CustomViewList. The value must be at least 1, since
	/// 0 is the None entry.
	/// </summary>
	public void LoadUnit()
	{
		this.Editing = true;
		this.CharacterViewList.value = UnitCustomize.CustomUnits[this.CustomViewList.value - 1].ViewerId;
		this.Name.text = UnitCustomize.CustomUnits[this.CustomViewList.value - 1].Name;
		this.Damage.text = string.Empty + UnitCustomize.CustomUnits[this.CustomViewList.value - 1].Damage;
		this.Health.text = string.Empty + UnitCustomize.CustomUnits[this.CustomViewList.value - 1].Hp;
		// A non-positive stored range or a negative stored accuracy is replaced by the base
		// prefab's value, both in the fields and in the saved entry.
		if (UnitCustomize.CustomUnits[this.CustomViewList.value - 1].AttackRange <= 0f)
		{
			CompanyAI comp = (CompanyAI)this.bm.UnitLibrary[UnitCustomize.CustomUnits[this.CustomViewList.value - 1].LibraryId].ArmyPrefab.GetComponent("CompanyAI");
			this.AttackRange.text = string.Empty + comp.UnitAttackRange;
			// A range of 0 lands here. That is the default when LoadFromHd found no saved range.
			UnitCustomize.CustomUnits[this.CustomViewList.value - 1].AttackRange = comp.UnitAttackRange;
		}
		if (UnitCustomize.CustomUnits[this.CustomViewList.value - 1].Accuracy < 0f)
		{
			CompanyAI comp = (CompanyAI)this.bm.UnitLibrary[UnitCustomize.CustomUnits[this.CustomViewList.value - 1].LibraryId].ArmyPrefab.GetComponent("CompanyAI");
			this.AccuracyIn.text = string.Empty + (1f - comp.Accuracy) * 100f;
			UnitCustomize.CustomUnits[this.CustomViewList.value - 1].Accuracy = comp.Accuracy;
		}
		// Rewrites these fields from the entry after the fallbacks above have corrected it.
		this.BlockChance.text = string.Empty + (UnitCustomize.CustomUnits[this.CustomViewList.value - 1].BlockChance * 100f);
		this.AccuracyIn.text = string.Empty + (1f - UnitCustomize.CustomUnits[this.CustomViewList.value - 1].Accuracy) * 100f;
		this.AttackRange.text = string.Empty + UnitCustomize.CustomUnits[this.CustomViewList.value - 1].AttackRange;
		bool hasProjectile = false;
		// Units whose Projectile is null or empty are melee units.
		if (UnitCustomize.CustomUnits[this.CustomViewList.value - 1].Projectile != null && UnitCustomize.CustomUnits[this.CustomViewList.value - 1].Projectile != string.Empty)
		{
			hasProjectile = true;
		}
		if (!hasProjectile)
		{
			UnityEngine.Debug.Log("no saved ranged");
			this.IsRanged.isOn = false;
			this.IsMelee.isOn = true;
		}
		// A unit counts as ranged only with a non-empty Projectile and a ProjId of at least 0.
		// LoadFromHd gives melee units the tag "Arrows" with ProjId -1, which ends in the else
		// branch below.
		if (hasProjectile)
		{
			UnityEngine.Debug.Log(UnitCustomize.CustomUnits[this.CustomViewList.value - 1].Projectile);
			if (UnitCustomize.CustomUnits[this.CustomViewList.value - 1].ProjId >= 0)
			{
				this.IsRanged.isOn = true;
				this.IsMelee.isOn = false;
				this.ProjectileViewList.value = UnitCustomize.CustomUnits[this.CustomViewList.value - 1].ProjId;
			}
			else
			{
				this.IsRanged.isOn = false;
				this.IsMelee.isOn = true;
			}
		}
		this.AttackSpeed.text = string.Empty + UnitCustomize.CustomUnits[this.CustomViewList.value - 1].AttackMult;
		this.Move.text = string.Empty + UnitCustomize.CustomUnits[this.CustomViewList.value - 1].MoveMult;
	}
	/// <summary>
	/// Value 0 is the None entry, so nothing is deleted then. Otherwise the entry at value - 1 is
	/// removed and the rest of the list is saved.
	/// </summary>
	public void DeleteUnit()
	{
		if (this.CustomViewList.value > 0)
		{
			UnityEngine.Debug.Log("Deleting unit: " + (this.CustomViewList.value - 1));
			UnitCustomize.CustomUnits.RemoveAt(this.CustomViewList.value - 1);
			this.CustomViewList.value--;
			this.UpdateCustomDrop();
			this.SaveToHd();
			if (this.CustomViewList.value > 0)
			{
				this.LoadUnit();
			}
			// BattleMen also rebuilds its menu library, but only when the last unit is gone.
			if (UnitCustomize.CustomUnits.Count == 0)
			{
				this.BattleMen.AddCustomSection();
				this.BattleMen.RefreshCustomUnits();
				this.BattleMen.UpdateMenuLibrary();
				this.BattleMen.UpdateUnitSubs();
				UnityEngine.Debug.Log("No custom units");
			}
			else
			{
				this.BattleMen.AddCustomSection();
				this.BattleMen.RefreshCustomUnits();
				this.BattleMen.UpdateUnitSubs();
			}
		}
	}
	/// <summary>
	/// Reads each field from its own PlayerPrefs key as a comma-separated string, where position n
	/// in every string belongs to unit n.
	/// </summary>
	public void LoadFromHd()
	{
		// Created even when nothing is saved, so CustomUnits is not null after this call.
		UnitCustomize.CustomUnits = new List<UnitCustomize.CustomUnit>();
		string names = PlayerPrefs.GetString("ccnames");
		string hp = PlayerPrefs.GetString("cchp");
		string dmg = PlayerPrefs.GetString("ccdm");
		string att = PlayerPrefs.GetString("ccat");
		string spd = PlayerPrefs.GetString("ccsp");
		string ids = PlayerPrefs.GetString("id");
		string vids = PlayerPrefs.GetString("vid");
		string ps = PlayerPrefs.GetString("projectile");
		string atr = PlayerPrefs.GetString("atrange");
		string acc = PlayerPrefs.GetString("accur");
		string block = PlayerPrefs.GetString("block");
		if (names != string.Empty)
		{
			string[] u = names.Split(new char[]
			{
				','
			});
			string[] h = hp.Split(new char[]
			{
				','
			});
			string[] d = dmg.Split(new char[]
			{
				','
			});
			string[] a = att.Split(new char[]
			{
				','
			});
			string[] s = spd.Split(new char[]
			{
				','
			});
			string[] i = ids.Split(new char[]
			{
				','
			});
			string[] vi = vids.Split(new char[]
			{
				','
			});
			string[] pi = ps.Split(new char[]
			{
				','
			});
			string[] atrs = atr.Split(new char[]
			{
				','
			});
			string[] accs = acc.Split(new char[]
			{
				','
			});
			string[] blocks = block.Split(new char[]
			{
				','
			});
			UnitCustomize.CustomUnits = new List<UnitCustomize.CustomUnit>();
			// SaveToHd ends each string with a comma, so "A,B," splits into three parts, and the
			// empty last part is skipped by the check below.
			for (int n = 0; n < u.Length; n++)
			{
				if (u[n] != string.Empty)
				{
					UnitCustomize.CustomUnit cu = new UnitCustomize.CustomUnit();
					// Starts at -1, but both branches of the block-chance check below overwrite
					// it, from the saved string or from the prefab.
					cu.BlockChance = -1f;
					cu.Name = u[n];
					// An absent key gives an empty string, which splits into one element. The
					// Length > 1 test treats that as missing and leaves the field at its default.
					// For example, a missing range stays 0 and LoadUnit later replaces it with the
					// prefab's range.
					if (h.Length > n && h.Length > 1)
					{
						cu.Hp = int.Parse(h[n]);
					}
					if (d.Length > n && d.Length > 1)
					{
						cu.Damage = int.Parse(d[n]);
					}
					if (a.Length > n && a.Length > 1)
					{
						// Floats are read with the invariant culture, to match how SaveToHd writes
						// them, while the ints use the current culture.
						cu.AttackMult = float.Parse(a[n], CultureInfo.InvariantCulture);
					}
					if (s.Length > n && s.Length > 1)
					{
						cu.MoveMult = float.Parse(s[n], CultureInfo.InvariantCulture);
					}
					if (i.Length > n && i.Length > 1)
					{
						// Read before the block-chance fallback below, which needs it to find the
						// prefab.
						cu.LibraryId = int.Parse(i[n]);
					}
					if (vi.Length > n && vi.Length > 1)
					{
						cu.ViewerId = int.Parse(vi[n]);
					}
					if (pi.Length > n && pi.Length > 1)
					{
						// A negative id means melee. A non-negative one must be a valid index into
						// ProjectileList.
						int projId = int.Parse(pi[n]);
						if (projId >= 0)
						{
							UnityEngine.Debug.Log("Projectile " + projId);
							cu.ProjId = projId;
							cu.Projectile = this.ProjectileList[projId].ProjectileTag;
							cu.Ranged = true;
							cu.gunfire = this.ProjectileList[projId].gunfire;
						}
						else
						{
							cu.ProjId = -1;
							cu.Projectile = "Arrows";
							cu.Ranged = false;
						}
					}
					if (atrs.Length > n && atrs.Length > 1)
					{
						cu.AttackRange = float.Parse(atrs[n], CultureInfo.InvariantCulture);
					}
					if (accs.Length > n && accs.Length > 1)
					{
						cu.Accuracy = float.Parse(accs[n], CultureInfo.InvariantCulture);
					}
					if (blocks.Length > n && blocks.Length > 1)
					{
						cu.BlockChance = float.Parse(blocks[n], CultureInfo.InvariantCulture);
					}
					else
					{
						CompanyAI ai = (CompanyAI)this.bm.UnitLibrary[cu.LibraryId].ArmyPrefab.GetComponent("CompanyAI");
						cu.BlockChance = ai.BlockChance;
					}
					UnitCustomize.CustomUnits.Add(cu);
				}
			}
			UnityEngine.Debug.Log("Custom units loaded: " + UnitCustomize.CustomUnits.Count);
			this.UpdateCustomDrop();
		}
	}
	/// <summary>
	/// Writes one comma-terminated string per field, with one entry per unit in list order. For two
	/// units the names become "A,B,", and LoadFromHd splits them back by position.
	/// </summary>
	private void SaveToHd()
	{
		string u = string.Empty;
		string h = string.Empty;
		string d = string.Empty;
		string a = string.Empty;
		string s = string.Empty;
		string i = string.Empty;
		string vi = string.Empty;
		string pi = string.Empty;
		string atrs = string.Empty;
		string accs = string.Empty;
		string blocks = string.Empty;
		for (int n = 0; n < UnitCustomize.CustomUnits.Count; n++)
		{
			u = u + UnitCustomize.CustomUnits[n].Name + ",";
			h = string.Concat(new object[]
			{
				h,
				UnitCustomize.CustomUnits[n].Hp,
				","
			});
			d = string.Concat(new object[]
			{
				d,
				UnitCustomize.CustomUnits[n].Damage,
				","
			});
			// Floats are written with the invariant culture, so a comma decimal separator cannot
			// break the split on reload.
			a = string.Concat(new object[]
			{
				a,
				UnitCustomize.CustomUnits[n].AttackMult.ToString(CultureInfo.InvariantCulture),
				","
			});
			s = string.Concat(new object[]
			{
				s,
				UnitCustomize.CustomUnits[n].MoveMult.ToString(CultureInfo.InvariantCulture),
				","
			});
			i = string.Concat(new object[]
			{
				i,
				UnitCustomize.CustomUnits[n].LibraryId,
				","
			});
			vi = string.Concat(new object[]
			{
				vi,
				UnitCustomize.CustomUnits[n].ViewerId,
				","
			});
			pi = string.Concat(new object[]
			{
				pi,
				UnitCustomize.CustomUnits[n].ProjId,
				","
			});
			atrs = string.Concat(new object[]
			{
				atrs,
				UnitCustomize.CustomUnits[n].AttackRange.ToString(CultureInfo.InvariantCulture),
				","
			});
			accs = string.Concat(new object[]
			{
				accs,
				UnitCustomize.CustomUnits[n].Accuracy.ToString(CultureInfo.InvariantCulture),
				","
			});
			blocks = string.Concat(new object[]
			{
				blocks,
				UnitCustomize.CustomUnits[n].BlockChance.ToString(CultureInfo.InvariantCulture),
				","
			});
		}
		// The keys match those LoadFromHd reads, one for each field.
		PlayerPrefs.SetString("ccnames", u);
		PlayerPrefs.SetString("cchp", h);
		PlayerPrefs.SetString("ccdm", d);
		PlayerPrefs.SetString("ccat", a);
		PlayerPrefs.SetString("ccsp", s);
		PlayerPrefs.SetString("id", i);
		PlayerPrefs.SetString("vid", vi);
		PlayerPrefs.SetString("projectile", pi);
		PlayerPrefs.SetString("atrange", atrs);
		PlayerPrefs.SetString("accur", accs);
		PlayerPrefs.SetString("block", blocks);
		UnityEngine.Debug.Log(blocks);
	}
	/// <summary>
	/// With 1 it acts for the ranged toggle and with 0 for the melee toggle. Turning one on turns
	/// the other off, and the projectile dropdown is shown only for ranged. Turning a toggle off
	/// does nothing, and other values are ignored.
	/// </summary>
	public void ToggleMeleeRanged(int Ranged)
	{
		if (Ranged == 1)
		{
			if (this.IsRanged.isOn)
			{
				this.IsMelee.isOn = false;
				this.ProjectileViewList.gameObject.SetActive(true);
			}
		}
		else if (Ranged == 0)
		{
			if (this.IsMelee.isOn)
			{
				this.IsRanged.isOn = false;
				this.ProjectileViewList.gameObject.SetActive(false);
			}
		}
	}
}
