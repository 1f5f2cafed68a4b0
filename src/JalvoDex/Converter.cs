/*
 * Maps a car from a server response into the game's CarParameter. It copies the shared specs, the
 * dress-up variants, the owner's customization and, when asked, the physics values used in a race,
 * then has the result reload its wheel alignment.
 */
using UnityEngine;
using System;
using JalvoDex.JsonSchema.Response;


namespace JalvoDex {
public static class Converter {

	public static CarParameter CarJsonSchemaToCarParameter(JalvoDex.JsonSchema.Response.Car car, bool useRacePrameter)
	{
		// Returns null instead of a partial object when car or car.common is missing, or when race
		// values are requested but car.race is absent. Callers must handle null.
		if (car == null) {
			return null;
		}
		if (car.common == null) {
			return null;
		}
		if (useRacePrameter) {
			if (car.race == null) {
				return null;
			}
		}
		CarParameter carParameter = new CarParameter();
		carParameter.id = car.common.id;
		carParameter.nameId = car.common.name_id;
		carParameter.makerNameId = car.common.maker_name_id;
		carParameter.rp = car.common.rp;
		carParameter.rarity = car.common.rarity;
		carParameter.modelId = car.common.model_id;
		carParameter.carType = car.common.model_sub_id;
		carParameter.driveSystem = car.common.system;
		carParameter.powerLevel = car.common.power;
		carParameter.corneringLevel = car.common.handling;
		carParameter.dashLevel = car.common.dash;
		carParameter.nitroLevel = car.common.nitro_level;
		carParameter.maxColorNum = car.common.max_color_num;
		carParameter.maxAeroNum = car.common.max_aero_num;
		carParameter.maxWingNum = car.common.max_wing_num;

		// Each server dress-up entry becomes one DressupInfo in the same order, so three entries
		// give an array of three.
		if (car.dress_up_infos != null && car.dress_up_infos.Length > 0) {
			carParameter.dressupInfos = new CarParameter.DressupInfo[car.dress_up_infos.Length];
			for (int i = 0; i < carParameter.dressupInfos.Length; i++) {
				CarParameter.DressupInfo dressupInfo = new CarParameter.DressupInfo();
				dressupInfo.carId = car.dress_up_infos[i].car_id;
				dressupInfo.modelId = car.dress_up_infos[i].model_id;
				dressupInfo.carType = car.dress_up_infos[i].model_sub_id;
				dressupInfo.maxColorNum = car.dress_up_infos[i].max_color_num;
				dressupInfo.maxWingNum = car.dress_up_infos[i].max_wing_num;
				dressupInfo.maxAeroNum = car.dress_up_infos[i].max_aero_num;
				dressupInfo.vehicleHeightMax = car.dress_up_infos[i].vehicle_height_max;
				dressupInfo.vehicleHeightMin = car.dress_up_infos[i].vehicle_height_min;
				dressupInfo.wheelOffsetMax = car.dress_up_infos[i].wheel_offset_max;
				dressupInfo.wheelOffsetMin = car.dress_up_infos[i].wheel_offset_min;
				dressupInfo.camberAngleMax = car.dress_up_infos[i].camber_angle_max;
				dressupInfo.camberAngleMin = car.dress_up_infos[i].camber_angle_min;
				carParameter.dressupInfos[i] = dressupInfo;
			}
		}else {
			// With no dress-up list, a single entry is built from common, so dressupInfos is never
			// null or empty. Its height, offset and camber limits are not set here and keep their
			// defaults.
			carParameter.dressupInfos = new CarParameter.DressupInfo[1];
			CarParameter.DressupInfo dressupInfo = new CarParameter.DressupInfo();
			dressupInfo.carId = car.common.id;
			dressupInfo.modelId = car.common.model_id;
			dressupInfo.carType = car.common.model_sub_id;
			dressupInfo.maxColorNum = car.common.max_color_num;
			dressupInfo.maxWingNum = car.common.max_wing_num;
			dressupInfo.maxAeroNum = car.common.max_aero_num;
			carParameter.dressupInfos[0] = dressupInfo;
		}
			
		carParameter.dressUpCarId = car.possession.dress_up_car_id;
		carParameter.colorIndex = car.possession.color_index;
		carParameter.wheelIndex = car.possession.wheel_id;
		carParameter.wingIndex = car.possession.wing_index;
		carParameter.aeroIndex = car.possession.aero_index;
		carParameter.neonIndex = car.possession.neon_id;
		carParameter.removeSticker = car.possession.remove_sticker;
		
		carParameter.vehicleHeightLevel = car.possession.vehicle_height_level;
		carParameter.frontWheelOffsetLevel = car.possession.front_wheel_offset_level;
		carParameter.frontCamberAngleLevel = car.possession.front_camber_angle_level;
		carParameter.rearWheelOffsetLevel = car.possession.rear_wheel_offset_level;
		carParameter.rearCamberAngleLevel = car.possession.rear_camber_angle_level;

		if (useRacePrameter) {
			// The torque and gear arrays are assigned by reference, so they are shared with the
			// response object.
			carParameter.torqueTable = car.race.torque;
			carParameter.gear = car.race.gear;
			carParameter.dragCoefficient = car.race.drag_coefficient;
			carParameter.engineResponse = car.race.engine_response;
			carParameter.rocketStartMinRpm = car.race.rocket_min_rpm;
			carParameter.rocketStartMaxRpm = car.race.rocket_max_rpm;
			carParameter.mass = car.race.mass;
			
			// gearNum counts the leading ratios above zero. For gear {3.2, 2.1, 1.4, 0, 0}, the
			// loop stops at index 3, giving 3 gears. An array with no zero or negative entry keeps
			// its full length, and a null gear array leaves gearNum untouched.
			if (carParameter.gear != null) {
				carParameter.gearNum = carParameter.gear.Length;
				for (int i = 0; i < carParameter.gear.Length; i++) {
					if (carParameter.gear[i] <= 0.0f) {
						carParameter.gearNum = i;
						break;
					}
				}
			}
			
			carParameter.finalGear = car.race.final_gear;

		}
		// has WheelAlign
		carParameter.ReloadWheelAlign();
		
		return carParameter;
	}
}
}
