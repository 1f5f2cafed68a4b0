/*
 * Shows a configurable car inside a garage scene, with a mirrored copy of the car and of the
 * garage's first light drawn on a dedicated layer to fake a reflective floor. The garage, car and
 * wheels are all loaded asynchronously through factory services, and each result arrives in a
 * callback. Any customization requested while the car is still loading is stored in a pending
 * snapshot and replayed once the car exists. Visible changes are then applied to both the normal
 * car and the mirror car. Update also schedules periodic asset bundle version checks and keeps the
 * mirror's active state in step with the car's.
 */
using System;
using UnityEngine;

public class GarageManager : MonoBehaviour
{
	public delegate void ErrorHandler(AsyncRequestError err);
	/// <summary>
	/// Raised with the error code when a garage, car, wheel or version-check request fails.
	/// </summary>
	public event GarageManager.ErrorHandler onError;
	public const float floorOffset = 0.01f;
	/// <summary>
	/// Clone of normalCar built by mirrorFloor; null when the mirror floor is disabled or no car is
	/// loaded, and every Change method checks it before touching it.
	/// </summary>
	private GameObject mirrorCar;
	private GameObject mirrorSpotlight_root;
	/// <summary>
	/// When Update next starts a version check; a failed car load resets it to now so a check
	/// starts on the next frame.
	/// </summary>
	private DateTime nextAssetBundleVersionCheckDate;
	/// <summary>
	/// Set while a version-check request is in flight so Update does not start a second one on
	/// later frames.
	/// </summary>
	private bool isAssetBundleVersionChecking;
	public CarWheels carWheels;
	public CarWheels mirrorWheels;
	
	/// <summary>
	/// Camera.main as captured in Awake; enableDraw shows it only while the garage is hidden.
	/// </summary>
	private Camera awakeMainCamera;
	public bool enableMirrorFloor = true; //鏡面描画を有効
	/// <summary>
	/// Layer 15; the mirror spotlight's culling mask is 1 &lt;&lt; 15, so that light affects only
	/// objects on this layer.
	/// </summary>
	public const int MirrorCarLayer = 15; //鏡面描画のレイヤ
	
	/// <summary>
	/// Backing value for enableDraw, kept so it can be applied again to objects created later, such
	/// as a newly loaded car.
	/// </summary>
	private bool _enableDraw;
	public GameObject garage; //ガレージモデル
	private GarageCameraController cameraController; //カメラ
	private GameObject normalCar; // 自車モデル
	private GameObject[] grageCameraArray;
	private CarHeadLight carHeadLight = null;
	//リクエスト
	private CarParameter currentCarParameter;
	/// <summary>
	/// Non-null from LoadCar until UnloadCar; cancelled if the car is unloaded before the factory
	/// answers.
	/// </summary>
	private CarFactoryService.RequestContext currentCarRequest;
	
	private WheelFactoryService.RequestContext currentWheelRequest;
	
	private GarageFactoryService.RequestContext currentGarageRequest;
	
	/// <summary>
	/// Non-null only while a car load is in flight; the Change methods write into it instead of the
	/// car during that time.
	/// </summary>
	private GarageManager.CarLoadingChangeRequest carLoadingChangeRequest;

	/// <summary>
	/// Minutes between version checks after a success or at startup; failures use the 5-minute
	/// value below.
	/// </summary>
	private const int ASSET_BUNDLE_VERSION_CHECK_INTEVAL_MIN = 60;
	private const int ASSET_BUNDLE_VERSION_CHECK_FAIL_INTEVAL_MIN = 5; //失敗時は５分後の再チェックを促す
	
	private const string glass_pat = "^(Glass|Glass1|Glass_Colored)$";
	
	public GameObject getNormalCar()
	{
		return normalCar;
	}
    public GameObject getMirrorCar()
    {
        return mirrorCar;
    }
	
	/// <summary>
	/// Setting this shows or hides the car, the camera controller's drawing and every GarageCamera
	/// object together, and switches the Awake-time main camera to the opposite state. Each target
	/// is skipped while it is null.
	/// </summary>
	public bool enableDraw
	{
		get{
			return this._enableDraw;
		}
		set {
			this._enableDraw = value;
			if(this.normalCar != null){
				this.normalCar.SetActive(this._enableDraw);
			}
			if(this.cameraController != null){
				this.cameraController.enableDraw = this._enableDraw;
			}
			if(this.awakeMainCamera != null) {
				this.awakeMainCamera.gameObject.SetActive(!this._enableDraw);
			}
			if(this.grageCameraArray != null) {
				foreach(GameObject go in this.grageCameraArray) {
					go.SetActive(this._enableDraw);
				}
			}
		}
	}
	
	/// <summary>
	/// Reads Default and ignores writes until Start has found a camera controller.
	/// </summary>
	public GarageCameraController.CameraMode cameraMode
	{
		get{
			if(this.cameraController != null) {
				return this.cameraController.cameraMode;
			}
			return GarageCameraController.CameraMode.Default;
		}
		set {
			if(this.cameraController != null) {
				this.cameraController.cameraMode = value;
			}
		}
	}
	
	
	/// <summary>
	/// The old garage stays in the scene until the new one arrives, so the view is never empty
	/// while loading.
	/// </summary>
	public void LoadGarage(int garageId)
	{
		// Passing false cancels a pending garage request without destroying the current garage.
		this.UnloadGarage(false);
		var request = new GarageFactoryService.RequestContext();
		request.id = garageId;
		this.currentGarageRequest = request;
		GARRIREXRacing.service.garageFactory.Request(request, delegate(GarageFactoryService.ResultContext result, AsyncRequestError err)
		{
			if (err == AsyncRequestError.Success)
			{
				// Clears the stored request and destroys the old garage before the new one is
				// assigned.
				this.UnloadGarage(true);
				if (this.garage != null)
				{
					UnityEngine.Object.Destroy(this.garage);
				}
				this.garage = result.garage;
			}
			else
			{
				this.onError(err);
			}
		});
	}
	
	/// <summary>
	/// Replaces the current car with one built from carParameter; the object itself is kept as
	/// currentCarParameter, so later edits to it reach this car's parameters.
	/// </summary>
	public void LoadCar(CarParameter carParameter)
	{
		// Cancels any earlier car or wheel request and destroys existing car objects first, so an
		// older callback cannot install a stale car.
		this.UnloadCar();
		// Snapshot of the parameters at request time; Change calls made before the callback
		// overwrite fields here, and the callback replays only the fields that differ from
		// carParameter.
		this.carLoadingChangeRequest = new GarageManager.CarLoadingChangeRequest(carParameter);
		
		this.currentCarParameter = carParameter;
		
		var request = new CarFactoryService.RequestContext();
		request.carParameter = this.currentCarParameter;
		request.effectType = CarFactoryService.EffectType.Garage;
		
		this.currentCarRequest = request;
		GARRIREXRacing.service.carFactory.Request(this.currentCarRequest, delegate (CarFactoryService.ResultContext result, AsyncRequestError err)
			{
				if (err == AsyncRequestError.Success)
				{
					this.normalCar = result.car;
					this.carWheels = this.normalCar.GetComponent<CarWheels>();
					GARRIREXRacing.service.carFactory.SetupMan(this.normalCar, false); // ＤＭ－１９０ 人物の設定を行う

					// normalCar is set but mirrorCar is still null here, so these replays affect
					// only the normal car; the mirror is cloned afterwards and inherits the
					// result.
					if (carParameter.wheelIndex != this.carLoadingChangeRequest.wheelIndex)
					{
						this.ChangeWheel(this.carLoadingChangeRequest.wheelIndex);
					}
					if (carParameter.aeroIndex != this.carLoadingChangeRequest.aeroIndex)
					{
						// Clamped to the maximum, and ChangeAero then maps an index equal to the
						// maximum to 0: with maxAeroNum 3 and a pending 4, Min gives 3, and since
						// 3 < 3 fails, aero 0 is applied.
						int value = Math.Min(this.carLoadingChangeRequest.aeroIndex, carParameter.maxAeroNum);
						this.ChangeAero(value);
					}
					if (carParameter.wingIndex != this.carLoadingChangeRequest.wingIndex)
					{
						int value2 = Math.Min(this.carLoadingChangeRequest.wingIndex, carParameter.maxWingNum);
						this.ChangeWing(value2);
					}
					if (carParameter.colorIndex != this.carLoadingChangeRequest.colorIndex)
					{

						int value3 = Math.Min(this.carLoadingChangeRequest.colorIndex, carParameter.maxColorNum);
						this.ChangeColor(value3);
					}
					if (carParameter.removeSticker != this.carLoadingChangeRequest.removeSticker)
					{
						this.ChangeSticker(this.carLoadingChangeRequest.removeSticker);
					}
					if (carParameter.carType != this.carLoadingChangeRequest.carType)
					{
						this.ChangeCarType(this.carLoadingChangeRequest.carType);
					}
					if (carParameter.vehicleHeightLevel != this.carLoadingChangeRequest.vehicleHeightLevel)
					{
						this.ChangeVehicleHeightLevel(this.carLoadingChangeRequest.vehicleHeightLevel);
					}
					if (carParameter.frontWheelOffsetLevel != this.carLoadingChangeRequest.frontWheelOffsetLevel)
					{
						this.ChangeFrontWheelOffsetLevel(this.carLoadingChangeRequest.frontWheelOffsetLevel);
					}
					if (carParameter.frontCamberAngleLevel != this.carLoadingChangeRequest.frontCamberAngleLevel)
					{
						this.ChangeFrontWheelCamberAngleLevel(this.carLoadingChangeRequest.frontCamberAngleLevel);
					}
					if (carParameter.rearWheelOffsetLevel != this.carLoadingChangeRequest.rearWheelOffsetLevel)
					{
						this.ChangeRearWheelOffsetLevel(this.carLoadingChangeRequest.rearWheelOffsetLevel);
					}
					if (carParameter.rearCamberAngleLevel != this.carLoadingChangeRequest.rearCamberAngleLevel)
					{
						this.ChangeRearWheelCamberAngleLevel(this.carLoadingChangeRequest.rearCamberAngleLevel);
					}
					
					// Cleared so later Change calls act on the loaded car directly.
					this.carLoadingChangeRequest = null;
					
					// Re-applies the current draw state so the new car starts shown or hidden to
					// match.
					this.enableDraw = this._enableDraw;
					
					UnityEngine.Resources.UnloadUnusedAssets();
					
					//車が地面に沈むので少しだけ上にあげる
					var pos = this.normalCar.transform.localPosition;
					// Example: a car placed at local y 0 ends up at y 0.01.
					pos.y += GarageManager.floorOffset;
					this.normalCar.transform.localPosition = pos;

					// Must run before mirrorFloor so the clone copies the already replaced
					// materials.
					this.changeRefShaders();
					
					// Cloning happens last so the mirror car copies the wheel, parts, colour and
					// shader changes made above.
					this.mirrorFloor();
					
					//描画順
					CarFactoryService.setRenderQueues(this.normalCar, this.mirrorCar);
					if(this.garage != null) {
						// The garage part named "yuka" gets render queue 2996, set after the cars'
						// queues.
						RenderQueues.setRenderQueue(UtilValsarel.FindPartByName(this.garage, "yuka", false), 2996);
					}
					
					this.carHeadLight = this.normalCar.GetComponent<CarHeadLight>();
				}
				else
				{
					// 失敗時は次回のAssetBundleのバージョンチェックをすぐに行う
					this.nextAssetBundleVersionCheckDate = System.DateTime.UtcNow;
					// On failure no car object exists, and currentCarRequest stays set until the
					// next UnloadCar.
					this.onError(err);
				}
			});
		
	}
	
	/// <summary>
	/// Destroys the mirror light, the mirror car and the car, cancels any pending wheel and car
	/// requests, and drops the pending snapshot, leaving no car and no load in progress. This is
	/// safe to call repeatedly, because each step is guarded by a null check.
	/// </summary>
	public void UnloadCar()
	{
		if(this.mirrorSpotlight_root != null) {
			UnityEngine.Object.Destroy(this.mirrorSpotlight_root);
			this.mirrorSpotlight_root = null;
		}
		if (this.mirrorCar != null)
		{
			UnityEngine.Object.Destroy(this.mirrorCar);
			this.mirrorCar = null;
			this.mirrorWheels = null;
		}
		if (this.normalCar != null)
		{
			UnityEngine.Object.Destroy(this.normalCar);
			this.normalCar = null;
			this.carWheels = null;
			this.carHeadLight = null;
		}
		if (this.currentWheelRequest != null)
		{
			GARRIREXRacing.service.wheelFactory.Cancel(this.currentWheelRequest);
			this.currentWheelRequest = null;
		}
		if (this.currentCarRequest != null)
		{
			// The car factory is null-checked before cancelling; the request fields are cleared
			// either way.
			if(GARRIREXRacing.service.carFactory != null) {
				GARRIREXRacing.service.carFactory.Cancel(this.currentCarRequest);	
			}
			this.currentCarRequest = null;
			this.currentCarParameter = null;
		}
		this.carLoadingChangeRequest = null;
	}
	
	/// <summary>
	/// The garage request is cancelled and cleared only while the garage factory exists.
	/// </summary>
	private void UnloadGarage(bool isDestoryObject)
	{
		if (this.currentGarageRequest != null
		    && GARRIREXRacing.service.garageFactory != null)
		{
			GARRIREXRacing.service.garageFactory.Cancel(this.currentGarageRequest);
			this.currentGarageRequest = null;
		}
		if (isDestoryObject && this.garage != null)
		{
			UnityEngine.Object.Destroy(this.garage);
			this.garage = null;
		}
	}
	
	/// <summary>
	/// A wheelId of 0 or less removes the custom wheel at once; a positive id fetches the wheel
	/// asynchronously and then applies it to both cars.
	/// </summary>
	public void ChangeWheel(int wheelId)
	{
		// This guard pattern is shared by every Change method: with no car loaded, the value goes
		// into the pending snapshot during a load, and with no load in progress it only trips the
		// debug assertion.
		if (this.normalCar == null)
		{
			if(this.carLoadingChangeRequest != null) {
				this.carLoadingChangeRequest.wheelIndex = wheelId;
			}
			else {
				Debug.Assert(false);
			}
			return;
		}
		
		// Only the latest wheel request is allowed to complete; an earlier one still in flight is
		// cancelled.
		if (this.currentWheelRequest != null)
		{
			GARRIREXRacing.service.wheelFactory.Cancel(this.currentWheelRequest);
			this.currentWheelRequest = null;
		}
		if(wheelId <= 0) {
			GARRIREXRacing.service.carFactory.SetupWheel(this.normalCar, null);
			if (this.mirrorCar != null)
			{
				GARRIREXRacing.service.carFactory.SetupWheel(this.mirrorCar, null);
			}
		}
		else {
			var request = new WheelFactoryService.RequestContext();
			request.wheelId = wheelId;
			this.currentWheelRequest = request;
			GARRIREXRacing.service.wheelFactory.Request(request, delegate(WheelFactoryService.ResultContext result, AsyncRequestError err)
			{
				this.currentWheelRequest = null;
				if (err == AsyncRequestError.Success)
				{
					GARRIREXRacing.service.carFactory.SetupWheel(this.normalCar, result.wheel);
					if (this.mirrorCar != null)
					{
						GARRIREXRacing.service.carFactory.SetupWheel(this.mirrorCar, result.wheel);
					}
					// The fetched wheel object is destroyed once both cars have been set up from
					// it.
					UnityEngine.Object.Destroy(result.wheel);
				}
				else
				{
					this.onError(err);
				}
			});
		}
		
	}
	
	/// <summary>
	/// The alignment setters update only currentCarParameter and call ReloadWheelAlign; unlike the
	/// part setters, they make no direct call on the mirror car.
	/// </summary>
	public void ChangeVehicleHeightLevel(int vehicleHeightLevel)
	{
		if (this.normalCar == null)
		{
			if(this.carLoadingChangeRequest != null) {
				this.carLoadingChangeRequest.vehicleHeightLevel = vehicleHeightLevel;
			}
			else {
				Debug.Assert(false);
			}
			return;
		}
		
		if (this.currentCarParameter != null)
		{
			this.currentCarParameter.vehicleHeightLevel = vehicleHeightLevel;
			this.currentCarParameter.ReloadWheelAlign();
		}
	}
	
	public void ChangeFrontWheelOffsetLevel (int frontWheelOffsetLevel)
	{
		if (this.normalCar == null)
		{
			if(this.carLoadingChangeRequest != null) {
				this.carLoadingChangeRequest.frontWheelOffsetLevel = frontWheelOffsetLevel;
			}
			else {
				Debug.Assert(false);
			}
			return;
		}
		
		if (this.currentCarParameter != null)
		{
			this.currentCarParameter.frontWheelOffsetLevel = frontWheelOffsetLevel;
			this.currentCarParameter.ReloadWheelAlign();
		}
	}
	
	public void ChangeFrontWheelCamberAngleLevel (int frontCamberAngleLevel)
	{
		if (this.normalCar == null)
		{
			if(this.carLoadingChangeRequest != null) {
				this.carLoadingChangeRequest.frontCamberAngleLevel = frontCamberAngleLevel;
			}
			else {
				Debug.Assert(false);
			}
			return;
		}
		if (this.currentCarParameter != null)
		{
			this.currentCarParameter.frontCamberAngleLevel = frontCamberAngleLevel;
			this.currentCarParameter.ReloadWheelAlign();
		}
	}
	
	public void ChangeRearWheelOffsetLevel (int rearWheelOffsetLevel)
	{
		if (this.normalCar == null)
		{
			if(this.carLoadingChangeRequest != null) {
				this.carLoadingChangeRequest.rearWheelOffsetLevel = rearWheelOffsetLevel;
			}
			else {
				Debug.Assert(false);
			}
			return;
		}
		
		if (this.currentCarParameter != null)
		{
			this.currentCarParameter.rearWheelOffsetLevel = rearWheelOffsetLevel;
			this.currentCarParameter.ReloadWheelAlign();
		}
	}
	
	public void ChangeRearWheelCamberAngleLevel (int rearCamberAngleLevel)
	{
		if (this.normalCar == null)
		{
			if(this.carLoadingChangeRequest != null) {
				this.carLoadingChangeRequest.rearCamberAngleLevel = rearCamberAngleLevel;
			}
			else {
				Debug.Assert(false);
			}
			return;
		}
		if (this.currentCarParameter != null)
		{
			this.currentCarParameter.rearCamberAngleLevel = rearCamberAngleLevel;
			this.currentCarParameter.ReloadWheelAlign();
		}
	}
	
	/// <summary>
	/// An index at or beyond maxWingNum falls back to 0; with maxWingNum 3, a value of 5 applies
	/// wing 0.
	/// </summary>
	public void ChangeWing(int wingIndex)
	{
		if (this.normalCar == null)
		{
			if(this.carLoadingChangeRequest != null) {
				this.carLoadingChangeRequest.wingIndex = wingIndex;
			}
			else {
				Debug.Assert(false);
			}
			return;
		}
		
		if (this.currentCarParameter != null)
		{
			wingIndex = wingIndex < this.currentCarParameter.maxWingNum ? wingIndex : 0;
			GARRIREXRacing.service.carFactory.SetupWing(this.normalCar, wingIndex, this.currentCarParameter.carType);
			if (this.mirrorCar != null)
			{
				GARRIREXRacing.service.carFactory.SetupWing(this.mirrorCar, wingIndex, this.currentCarParameter.carType);
			}
		}
	}
	
	public void ChangeAero(int aeroIndex)
	{
		if (this.normalCar == null)
		{
			if(this.carLoadingChangeRequest != null) {
				this.carLoadingChangeRequest.aeroIndex = aeroIndex;
			}
			else {
				Debug.Assert(false);
			}
			return;
		}
		
		if (this.currentCarParameter != null)
		{
			aeroIndex = aeroIndex < this.currentCarParameter.maxAeroNum ? aeroIndex : 0;
			GARRIREXRacing.service.carFactory.SetupAero(this.normalCar, aeroIndex, this.currentCarParameter.carType);
			if (this.mirrorCar != null)
			{
				GARRIREXRacing.service.carFactory.SetupAero(this.mirrorCar, aeroIndex, this.currentCarParameter.carType);
			}
		}
	}
	
	/// <summary>
	/// An index at or beyond maxColorNum falls back to colour 0, and the change is applied to both
	/// cars.
	/// </summary>
	public void ChangeColor(int colorIndex)
	{
		if (this.normalCar == null)
		{
			if(this.carLoadingChangeRequest != null) {
				this.carLoadingChangeRequest.colorIndex = colorIndex;
			}
			else {
				Debug.Assert(false);
			}
			return;
		}
		if (this.currentCarParameter != null)
		{
			colorIndex = colorIndex < this.currentCarParameter.maxColorNum ? colorIndex : 0;
			GARRIREXRacing.service.carFactory.SetupColor(this.normalCar, colorIndex);
			if (this.mirrorCar != null)
			{
				GARRIREXRacing.service.carFactory.SetupColor(this.mirrorCar, colorIndex);
			}
		}
	}

	
	/// <summary>
	/// SetupSticker receives the inverse of remove, so true hides the sticker.
	/// </summary>
	public void ChangeSticker(bool remove)
	{
		if (this.normalCar == null)
		{
			if(this.carLoadingChangeRequest != null) {
				this.carLoadingChangeRequest.removeSticker = remove;
			}
			else {
				Debug.Assert(false);
			}
			return;
		}
		if (this.currentCarParameter != null)
		{
			GARRIREXRacing.service.carFactory.SetupSticker(this.normalCar, !remove);
			if (this.mirrorCar != null)
			{
				GARRIREXRacing.service.carFactory.SetupSticker(this.mirrorCar, !remove);
			}
		}
	}
	
	/// <summary>
	/// Writes the new dress-up choice into currentCarParameter and returns at once when there is
	/// none. If the dress-up model id changes, the whole car is reloaded; otherwise the parts are
	/// applied in place or stored as pending.
	/// </summary>
	public void ChangeDressupInfo(int dressUpCarId, int colorIndex, int wingAeroIndex, bool removeSticker)
	{
		int newCarType = 0;
		if (this.currentCarParameter != null)
		{
			int prevId = this.currentCarParameter.currentDressupInfo.modelId;
			
			this.currentCarParameter.dressUpCarId = dressUpCarId;
			this.currentCarParameter.removeSticker = removeSticker;
			this.currentCarParameter.colorIndex = colorIndex;
			// A negative wingAeroIndex resets wing and aero to 0; otherwise each takes the index
			// only when that part has a nonzero maximum, and no upper-bound check is made here.
			if (wingAeroIndex >= 0)
			{
				this.currentCarParameter.wingIndex = this.currentCarParameter.maxWingNum > 0 ? wingAeroIndex : 0;
				this.currentCarParameter.aeroIndex = this.currentCarParameter.maxAeroNum > 0 ? wingAeroIndex : 0;
			}
			else
			{
				this.currentCarParameter.wingIndex = 0;
				this.currentCarParameter.aeroIndex = 0;
			}
			
			// modelId is compared before and after the assignments; when it differs, LoadCar
			// rebuilds the car from the updated currentCarParameter.
			if(prevId != this.currentCarParameter.currentDressupInfo.modelId) {
				this.LoadCar(this.currentCarParameter);
				return;
			}
			else {
				newCarType = this.currentCarParameter.currentDressupInfo.carType;
			}
		}
		else
		{
			return;
		}
		
		// During a load, the pending snapshot's carType is copied from currentCarParameter, while
		// the other fields take the raw arguments.
		if (this.normalCar == null)
		{
			if(this.carLoadingChangeRequest != null) {
				this.carLoadingChangeRequest.carType = currentCarParameter.carType;
				this.carLoadingChangeRequest.colorIndex = colorIndex;
				this.carLoadingChangeRequest.aeroIndex = wingAeroIndex;
				this.carLoadingChangeRequest.wingIndex = wingAeroIndex;
				this.carLoadingChangeRequest.removeSticker = removeSticker;
			}
			else {
				Debug.Assert(false);
			}
			return;
		}
		if (this.currentCarParameter != null)
		{
			// newCarType comes from the dress-up info and not from currentCarParameter.carType,
			// and the same five calls run on the mirror car below.
			GARRIREXRacing.service.carFactory.SetupAero(this.normalCar, this.currentCarParameter.aeroIndex, newCarType);
			GARRIREXRacing.service.carFactory.SetupWing(this.normalCar, this.currentCarParameter.wingIndex, newCarType);
			GARRIREXRacing.service.carFactory.SetupColor(this.normalCar, this.currentCarParameter.colorIndex);
			GARRIREXRacing.service.carFactory.SetupTexBlend(this.normalCar, newCarType, this.currentCarParameter.aeroIndex, this.currentCarParameter.colorIndex);
			GARRIREXRacing.service.carFactory.SetupSticker(this.normalCar, !this.currentCarParameter.removeSticker);
			if (this.mirrorCar != null)
			{
				GARRIREXRacing.service.carFactory.SetupAero(this.mirrorCar, this.currentCarParameter.aeroIndex, newCarType);
				GARRIREXRacing.service.carFactory.SetupWing(this.mirrorCar, this.currentCarParameter.wingIndex, newCarType);
				GARRIREXRacing.service.carFactory.SetupColor(this.mirrorCar, this.currentCarParameter.colorIndex);
				GARRIREXRacing.service.carFactory.SetupTexBlend(this.mirrorCar, newCarType, this.currentCarParameter.aeroIndex, this.currentCarParameter.colorIndex);
				GARRIREXRacing.service.carFactory.SetupSticker(this.mirrorCar, !this.currentCarParameter.removeSticker);
			}
		}
		
	}
	
	/// <summary>
	/// Used only by the LoadCar replay: it resets the wheel to none and aero, wing and colour to
	/// index 0 for the given car type.
	/// </summary>
	private void ChangeCarType(int carType)
	{
		if (this.normalCar == null)
		{
			if(this.carLoadingChangeRequest != null) {
				this.carLoadingChangeRequest.carType = carType;
			}
			else {
				Debug.Assert(false);
			}
			return;
		}
		if (this.currentCarParameter != null)
		{
			// ホイールを初期化
			this.ChangeWheel(0);
			GARRIREXRacing.service.carFactory.SetupAero(this.normalCar, 0, carType);
			GARRIREXRacing.service.carFactory.SetupWing(this.normalCar, 0, carType);
			GARRIREXRacing.service.carFactory.SetupColor(this.normalCar, 0);
			GARRIREXRacing.service.carFactory.SetupTexBlend(this.normalCar, carType, 0, 0);
			if (this.mirrorCar != null)
			{
				GARRIREXRacing.service.carFactory.SetupAero(this.mirrorCar, 0, carType);
				GARRIREXRacing.service.carFactory.SetupWing(this.mirrorCar, 0, carType);
				GARRIREXRacing.service.carFactory.SetupColor(this.mirrorCar, 0);
				GARRIREXRacing.service.carFactory.SetupTexBlend(this.mirrorCar, carType, 0, 0);
			}
		}
	}
	
	/// <summary>
	/// Does nothing when enableMirrorFloor is false, so mirrorCar stays null.
	/// </summary>
	private void mirrorFloor() {
		if(!this.enableMirrorFloor) {
			return;
		}
		
		GameObject spotlight = null;
		// Takes the first GameObject under the garage that has a Light component, in
		// GetComponentsInChildren order; with no garage or no light, only the car is mirrored.
		if(this.garage != null) {
			Transform[] transforms = this.garage.GetComponentsInChildren<Transform>();
			foreach(Transform t in transforms) {
				GameObject go;
				if((go = t.gameObject) != null) {
					Light light = go.GetComponent<Light>();
					if(light != null) {
						spotlight = go;
						break;
					}
				}
			}
		}
		
		if(spotlight != null) {
			// The root sits at the spotlight's local position under the same parent, so negating
			// its y mirrors the light across the parent's y = 0 plane.
			this.mirrorSpotlight_root = new GameObject();
			this.mirrorSpotlight_root.name = "mirrorSpotlight_root";
			this.mirrorSpotlight_root.transform.parent = spotlight.transform.parent;
			UtilValsarel.resetTransform(this.mirrorSpotlight_root);
			this.mirrorSpotlight_root.transform.localPosition = spotlight.transform.localPosition;
			
			GameObject mirrorSpotlight = UnityEngine.Object.Instantiate(spotlight) as GameObject;
			mirrorSpotlight.name = "mirrorSpotlight";
			// The copied light affects only the mirror layer, so the reflected car is not lit
			// twice by the real light.
			mirrorSpotlight.GetComponent<Light>().cullingMask = 1 << GarageManager.MirrorCarLayer;
			mirrorSpotlight.transform.parent = this.mirrorSpotlight_root.transform;
			//位置を反転
			Transform parent = this.mirrorSpotlight_root.transform;
			// The root's y is negated, the light is pitched 180° to point back up, and the root is
			// turned 180° about y.
			Vector3 o = parent.localPosition;
			o.y = -o.y;
			parent.localPosition = o;
			mirrorSpotlight.transform.Rotate(180f, 0f, 0f);
			parent.Rotate(0f, 180f, 0f);
		}
		
		// The clone is a copy of the fully set-up car, including the replaced shaders and applied
		// parts.
		this.mirrorCar = UnityEngine.Object.Instantiate(this.normalCar) as GameObject;
		this.mirrorCar.name = "mirrorCar";
		this.mirrorWheels = this.mirrorCar.GetComponent<CarWheels>();
		
		// The negative y scale turns the model upside down, and the y position is negated to lie
		// below the floor.
		GarageManager.YFlipCar(this.mirrorCar, true);
		// Inactive children are included so that parts enabled later also render on the mirror
		// layer.
		Transform[] mirrorTransforms = this.mirrorCar.GetComponentsInChildren<Transform>(true);
		foreach(Transform t in mirrorTransforms) {
			GameObject go;
			if((go = t.gameObject) != null) {
				go.layer = GarageManager.MirrorCarLayer;
				
				// Headlight effect objects are switched off on the mirror only.
				if(go.tag=="CarEffect_HeadLight") {
					go.SetActive(false);
				}
			}
		}
		
		GameObject shadow = UtilValsarel.FindPartByName(this.mirrorCar, "OffsetShadow", false);
		if(shadow != null) {
			shadow.SetActive(false);
		}
		
		// The mirror car's CarColor gets a reference to the normal car.
		CarColor carColor = this.mirrorCar.GetComponent<CarColor>();
		if(carColor != null) {
			carColor.normalCar = this.normalCar;
		}
	}
	
	/// <summary>
	/// Swaps the shader on fine parts that use the rolling cubemap shader, deriving a grey reflect
	/// colour from the material's alpha.
	/// </summary>
	private void changeRefShaders() {
		Shader refShader = Shader.Find("Custom/ReflectiveDiffuseVertexColor");
		
		GameObject[] fineParts = UtilValsarel.GetFineParts(this.normalCar, true);
		foreach(GameObject fp in fineParts) {
			if(fp.GetComponent<Renderer>().sharedMaterial.shader.name == "Custom/RefRollingCubemap") {
				// Uses the renderer's own material and not sharedMaterial, so other objects
				// sharing the asset keep the original shader.
				Material m = fp.GetComponent<Renderer>().material;
				m.shader = refShader;
				if(m.HasProperty("_Color")) {
					Color c = m.GetColor("_Color");
					// Example: _Color alpha 0.4 gives _ReflectColor (0.4, 0.4, 0.4, 1).
					float a = c.a;
					if(m.HasProperty("_ReflectColor")) {
						m.SetColor("_ReflectColor", new Color(a, a, a));
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Uses absolute values, so repeated calls give the same result: yflip true forces y scale and
	/// y position negative, false forces them positive. Example: local y 0.01 becomes -0.01.
	/// </summary>
	public static void YFlipCar(GameObject mirrorCar, bool yflip) {
		var scale = mirrorCar.transform.localScale;
		var v = Mathf.Abs(scale.y);
		scale.y = yflip ? -v: v;
		mirrorCar.transform.localScale = scale;
		
		var pos = mirrorCar.transform.localPosition;
		var w = Mathf.Abs(pos.y);
		pos.y = yflip? -w:w;
		mirrorCar.transform.localPosition = pos;
	}
	
	//ここから共通処理
	void Awake()
	{
		// Captured in Awake, before Start and enableDraw can deactivate it.
		this.awakeMainCamera = Camera.main;
	}
	
	/// <summary>
	/// Collects the cameras, re-applies the draw state, loads garage 1 and schedules the first
	/// version check for 60 minutes later.
	/// </summary>
	void Start()
	{
		// カメラ
		this.grageCameraArray = this.FindGarageCameras();
		if(this.grageCameraArray != null) {
			foreach(GameObject go in this.grageCameraArray) {
				GarageCameraController c = go.GetComponentInChildren<GarageCameraController>();
				// When several tagged objects hold a controller, the last one found is kept.
				if(c != null) {
					//要素が1であることを期待
					this.cameraController = c;
				}
			}
		}
		
		//表示非表示
		this.enableDraw = this._enableDraw;
		
		this.LoadGarage(1);
		
		// AssetBundleのアップデートのチェック
		this.nextAssetBundleVersionCheckDate = System.DateTime.UtcNow.AddMinutes(ASSET_BUNDLE_VERSION_CHECK_INTEVAL_MIN);
	}
	
	/// <summary>
	/// Starts a version check when the due time has passed and none is in flight, and keeps the
	/// mirror car's active flag in step with the car's.
	/// </summary>
	void Update()
	{
		if(this.nextAssetBundleVersionCheckDate < DateTime.UtcNow && !this.isAssetBundleVersionChecking) {
			// The flag is set before the request starts and cleared in the callback, so each check
			// completes before another can begin.
			this.isAssetBundleVersionChecking = true;
			GARRIREXRacing.service.assetBundleVersionCheck.Request(new object(), delegate(object o, AsyncRequestError err)
			{
				this.isAssetBundleVersionChecking = false;
				if (err == AsyncRequestError.Success)
				{
					this.nextAssetBundleVersionCheckDate = System.DateTime.UtcNow.AddMinutes(ASSET_BUNDLE_VERSION_CHECK_INTEVAL_MIN);
				}
				else
				{
					// After a failure the next attempt is due in 5 minutes instead of 60.
					this.nextAssetBundleVersionCheckDate = System.DateTime.UtcNow.AddMinutes(ASSET_BUNDLE_VERSION_CHECK_FAIL_INTEVAL_MIN);
					this.onError(err);
				}
			});
		}
		// Copies activeSelf only when it differs, so enableDraw's SetActive on the car also
		// reaches the mirror, one frame later.
		if(this.normalCar != null && this.mirrorCar != null) {
			//鏡面ON OFFを親に従う
			if(this.normalCar.activeSelf != this.mirrorCar.activeSelf) {
				this.mirrorCar.SetActive(this.normalCar.activeSelf);
			}
		}
	}
	
	/// <summary>
	/// The garage object is left to Unity's teardown; only its pending request is cancelled.
	/// </summary>
	void OnDestroy()
	{
		this.UnloadCar();
		this.UnloadGarage(false);
	}
	
	//カメラ取得
	private GameObject[] FindGarageCameras() {		
		// Returns every active object tagged GarageCamera.
		GameObject[] gos = GameObject.FindGameObjectsWithTag("GarageCamera");
		return gos;
	}

	/// <summary>
	/// No effect when the loaded car has no CarHeadLight or no car is loaded.
	/// </summary>
	public void SetLensflareEnable(bool enable)
	{
		if (this.carHeadLight != null)
		{
			this.carHeadLight.SetLensflareEnable(enable);
		}
	}
	
	/// <summary>
	/// Mutable copy of the customization fields of a CarParameter, taken when a load starts and
	/// overwritten by Change calls until the load completes.
	/// </summary>
	protected class CarLoadingChangeRequest
	{
		public CarLoadingChangeRequest(CarParameter carParam)
		{
			this.carType = carParam.carType;
			this.colorIndex = carParam.colorIndex;
			this.aeroIndex = carParam.aeroIndex;
			this.wingIndex = carParam.wingIndex;
			this.wheelIndex = carParam.wheelIndex;
			this.removeSticker = carParam.removeSticker;
			this.vehicleHeightLevel = carParam.vehicleHeightLevel;
			this.frontWheelOffsetLevel = carParam.frontWheelOffsetLevel;
			this.frontCamberAngleLevel = carParam.frontCamberAngleLevel;
			this.rearWheelOffsetLevel = carParam.rearWheelOffsetLevel;
			this.rearCamberAngleLevel = carParam.rearCamberAngleLevel;
		}
		public int carType;
		public int colorIndex = 0;
		public int aeroIndex = 0;
		public int wingIndex = 0;
		public int wheelIndex = 0;
		public bool removeSticker = false;
		public int vehicleHeightLevel = 0;
		public int frontWheelOffsetLevel = 0;
		public int frontCamberAngleLevel = 0;
		public int rearWheelOffsetLevel = 0;
		public int rearCamberAngleLevel = 0;
	}
}
