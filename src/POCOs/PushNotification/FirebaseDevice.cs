namespace SELMELIN.POCOs.PushNotification
{
    /// <summary>Body of ProfileController.UpdateFirebaseToken, which reads none of it.</summary>
    public class FirebaseDevice
    {
        public string device_type { get; set; }
        public string device_token { get; set; }
    }
}
