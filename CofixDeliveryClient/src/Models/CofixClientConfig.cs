namespace CofixDeliveryClient.Models
{
    public interface ICofixClientConfig
    {
        string AccessToken { get; set; }

        string ApiUrl { get; set; }
    }

    /// <summary>
    /// The access to the Cofix API, as cofix_config.json holds it.
    /// </summary>
    public class CofixClientConfig : ICofixClientConfig
    {
        public string AccessToken { get; set; }

        public string ApiUrl { get; set; }
    }
}
