namespace Module.Tutorial
{
    /// <summary>
    /// Values 0 and 1.
    /// </summary>
    enum TutorialEventID
    {
        //显示系统消息
        TutorialViewOpen = 0,      //显示内置新手教程界面

        //监听内置新手教程UI发送控制器常用功能界面按钮点击事件
        CloseButtonClick = 1     //点击新手教程界面左下角关闭按钮
    }
}
