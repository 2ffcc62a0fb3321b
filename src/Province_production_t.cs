/// <summary>
/// What a province produces; the values are the ids the server uses.
/// </summary>
public enum Province_production_t {
	PROVINCE_PRODUCTION_INFANTRY = 0,
	PROVINCE_PRODUCTION_TANK = 1,
	PROVINCE_PRODUCTION_FACTORY = 143,
	PROVINCE_PRODUCTION_FORTRESS = 144
}
