/*
 * Profile payload for AppServiceAccountManager.updateProfile; every field defaults to null, so
 * callers can fill only the ones they mean to send.
 */
namespace Base.AppService {
    public class DalmeriaProfileModelTemp :DalmeriaBaseObject{
         public string token;
         public string id;
         public string name;
         public string country;
         public string country_code;
         public string gender;

        /// <summary>
        /// The countryCode parameter is stored in the country_code field.
        /// </summary>
        public DalmeriaProfileModelTemp(string token=null,string id = null,string name = null,string country = null,string countryCode = null,string gender = null){
            this.token = token;
            this.id = id;
            this.name = name;
            this.country = country;
            this.country_code = countryCode;
            this.gender = gender;
        }

        public DalmeriaProfileModelTemp(){

        }
    }
}
