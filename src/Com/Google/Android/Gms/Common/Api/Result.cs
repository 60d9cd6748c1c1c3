namespace Com.Google.Android.Gms.Common.Api
{
    /// <summary>
    /// P/Invoke interface for com::google::android::gms::common::api::Result
    /// </summary>
    public interface Result
    {
        // C# handle for: 
        // com::google::android::gms::common::api::Result::getStatus
        Status getStatus();
    }
}
