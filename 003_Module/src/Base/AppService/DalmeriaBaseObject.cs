/*
 * Empty base class that DalmeriaProfileModelTemp derives from.
 */
using Newtonsoft.Json;
namespace Base.AppService {
    public class DalmeriaBaseObject {
        public DalmeriaBaseObject() {
        }

    }
}
