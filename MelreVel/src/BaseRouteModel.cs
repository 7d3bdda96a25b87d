/*
 * Holds the destination, metric and gateway shared by route entries, which derived route models
 * extend with their own fields.
 */
namespace MelreVel
{
    public abstract class BaseRouteModel
    {
        public string NetworkDestination { get; set; }
        public int Metric { get; set; }
        public string Gateway { get; set; }

        public BaseRouteModel()
        {

        }

        public BaseRouteModel(string networkDestination)
        {
            this.NetworkDestination = networkDestination;
        }


    }
}
