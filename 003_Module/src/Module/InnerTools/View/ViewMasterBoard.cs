/*
 * Test panel for user growth data. A dropdown picks the data type, and buttons update or delete
 * that data through BRIRERELUserGrowthManger or store test mileage and driving time in
 * GlobeTestValue. Each text field is parsed as a long.
 */
using Base;
using COMMON;
using UnityEngine;
using UnityEngine.UI;
using Module.Account;

namespace Module.InnerTools.View
{
    public class ViewMasterBoard : UITool
    {
        /// <summary>
        /// Holds the enum's zero value until OnTypeChange runs.
        /// </summary>
        private Module.Account.UserGrowthDataType currentType;
        public override string GetName()
        {
            return "大师榜";
        }

        void Awake()
        {

        }

        public void OnTypeChange(int type)
        {
            // The dropdown index is cast directly, so the option order must follow
            // UserGrowthDataType.
            currentType = (UserGrowthDataType)type;

        }

        public void OnUpdateData()
        {
            string dataString = transform.Find("Viewport/Content/UpdateData/InputField").GetComponent<InputField>().text;
            long data = 0;
            // On a parse failure TryParse sets data to 0, e.g. "12a" sends 0.
            long.TryParse(dataString, out data);
            bool isCover = transform.Find("Viewport/Content/UpdateData/IsCoverToggle").GetComponent<Toggle>().isOn;
            Module.Account.BRIRERELUserGrowthManger.defaultManager().UpdateUserGrowthData(currentType, data, isCover, (entity) => {
                // currentType is read when the callback runs, so the toast shows the cached value
                // for whatever type is selected at that time; the failure callback does nothing.
                Toast.MakeMessage("更新成功，数据变成" + Module.Account.BRIRERELUserGrowthManger.defaultManager().GetUserGrowthDataFromCache(currentType), ToastSheme.Sucess);
            }, () => {

            });
        }

        public void OnDeleteData()
        {
            // Deletion runs only after the user confirms the prompt.
            InfoShow.ShowSelectPrompt("确定删除数据?", () => {
                Module.Account.BRIRERELUserGrowthManger.defaultManager().DeleteUserGrowthData((entity) => {
                    Toast.MakeMessage("删除成功", ToastSheme.Sucess);
                }, () => {

                });
            }, null, null, null, null);
        }

        public void SetSettingPageTestMileage()
        {
            string dataString = transform.Find("Viewport/Content/TestMileage/InputField").GetComponent<InputField>().text;
            long data = 0;
                 // An unparsable entry stores 0 and still shows the success toast.
                 long.TryParse(dataString, out data);
            GlobeTestValue.SettingPageTestMileage = data;
            Toast.MakeMessage("设置成功", ToastSheme.Sucess);

        }

        public void SetSettingPageTestDrivingTime()
        {
            string dataString = transform.Find("Viewport/Content/TestDrivingTime/InputField").GetComponent<InputField>().text;
            long data = 0;
            long.TryParse(dataString, out data);
            GlobeTestValue.SettingPageTestDrivingTime = data;
            Toast.MakeMessage("设置成功", ToastSheme.Sucess);
        }
    }
}
