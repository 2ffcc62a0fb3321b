using System.Collections;

/// <summary>
/// Sets the production of provinces; repetitions is the number of orders queued after the running
/// one.
/// </summary>
public class ProvinceAction : Action {
	
	// int province ids, boxed
	public ArrayList provinceIds;
	public Province_production_t production;
	public int repetitions;
	
	public static ProvinceAction ProvinceActionWithProvinces(ArrayList provinceIds, Province_production_t production, int repetitions) {
		ProvinceAction action = new ProvinceAction();
		action.provinceIds = provinceIds;
		action.production = production;
		action.repetitions = repetitions;
		return action;
	}
}
