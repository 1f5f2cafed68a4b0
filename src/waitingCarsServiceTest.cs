/*
 * Once the waitingCars service exists, registers six id/value pairs, round-trips its serialized
 * form, then drains the pending notified ids. test_end keeps it to one run.
 */
using UnityEngine;

public class waitingCarsServiceTest : MonoBehaviour {
  private bool test_end;

  private void Update() {
    if (test_end) { return; }
    var svc = GARRIREXRacing.service.waitingCars;
    if (svc == null) { return; }
    svc.Register(11, 30);
    svc.Register(2, 50);
    svc.Register(13, 0);
    svc.Register(4, 20);
    svc.Register(1, 0);
    svc.Register(10, 60);
    var testDes = svc.testSerialize();
    svc.testDeserialize(testDes);
    int ckId;
    while(svc.TryGetNotifyHaveID(out ckId)){
      svc.RemoveNotified();
    }
    test_end = true;
  }
}
