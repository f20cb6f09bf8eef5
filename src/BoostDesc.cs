/*
 * Serializable boost entry; Mgr_ChooseBoostToggle shows its star price when star is positive,
 * otherwise its gold price.
 */
using System;

[Serializable]
public class BoostDesc
{
	public int Id;
	public string name;
	public string Description;
	public int num;
	public int Level;
	public int gold;
	public int star;
	public bool bigSales;
	public bool active;
}
