namespace JALVEDOR.ZenriTia.SharedData
{
    //公告对象
    public class AnnouncementItem
    {
        //ID
        public string id;
        //标题
        public string title;
        //内容
        public string content;
        //开始时间
        public string startTime;
        //结束时间
        public string endTime;
    }

    //更新消息
    public class UpdateNotice
    {
        //进入游戏是否进入维护
        public bool bIsMaintain;
        //弹出维护提示标题
        public string strTitle;
        //弹出维护提示内容
        public string strContent;
        //维护
        public string start_time;

        //维护
        public string end_time;

        //是否有更新
        public bool isUpdate;

        //更新地址
        public string url;

        //是否强制更新
        public bool forceUpdate;

        //是否展示更新视图
        public bool bShowUpdateWindows;

        //版本
        public string version;

        //版本更新提示
        public string version_prompt;

        //文件大小
        public string size;

        //更新标题
        public string UpdateTitle;

        //更新内容
        public string UpdateContent;

        //是否更换地址
        public bool CashShowFlag;

        //ＩＰ
        public string Ip;

        //端口
        public string port;

    }
}
