/*
 * Holds the tool's fixed user-interface strings in Chinese, English and Russian and returns the
 * one for a numeric text ID in a selected language. initDic must run first; it fills the shared
 * static languageDic that every lookup reads. Callers then set NowLanguage and pass ID_* constants
 * to getName or getLblName, or pass a language ID directly to the two-argument overloads. Every
 * lookup picks a language with the same three-way test, and any language value other than the
 * Chinese or English selector yields the Russian text.
 */
using System;
using System.Collections.Generic;

namespace RWK151Tool
{
    /// <summary>
    /// All members are static, so the language choice and the text table are shared by every caller
    /// in the process.
    /// </summary>
    internal class LanguageStore
    {
        /// <summary>
        /// Null until initDic runs, so a lookup made before that throws NullReferenceException. It
        /// is a public field, so code elsewhere can replace or change the table that every lookup
        /// reads.
        /// </summary>
        public static Dictionary<int, CnEnName> languageDic;

        /// <summary>
        /// Language selectors compared against nowLanguage or a languageId argument. They are a
        /// separate number range from the ID_* text keys, so CHINESE_LANG (1) must not be confused
        /// with ID_CHINESE (7).
        /// </summary>
        public const int CHINESE_LANG = 1;
        public const int ENGLISH_LANG = 2;
        public const int RUSSIAN_LANG = 3;
        /// <summary>
        /// Starts at 0 because no initial value is given; 0 matches neither CHINESE_LANG nor
        /// ENGLISH_LANG, so until NowLanguage is set the lookups return Russian text.
        /// </summary>
        private static int nowLanguage;
        /// <summary>
        /// The setter stores any int unchecked; a value outside 1 to 3 is not rejected and simply
        /// selects the Russian branch in each lookup.
        /// </summary>
        public static int NowLanguage
        {
            get { return LanguageStore.nowLanguage; }
            set { LanguageStore.nowLanguage = value; }
        }

        /// <summary>
        /// Text keys into languageDic, numbered 1 to 102 with no gaps. A new key needs its own
        /// unused number and a matching Add in initDic, or every lookup on it throws.
        /// </summary>
        public const int ID_USERNAME = 1;
        public const int ID_PASSWORD = 2;
        public const int ID_LOGIN = 3;
        public const int ID_LANGUAGE = 4;
        public const int ID_CONFIRM = 5;
        public const int ID_CANCEL = 6;
        public const int ID_CHINESE = 7;
        public const int ID_ENGLISH = 8;
        public const int ID_PASSWORD_ERR = 9;
        public const int ID_SYSTEM_NAME = 10;
        public const int ID_CHANNEL = 11;//通道
        public const int ID_SETTING = 12;//配置
        public const int ID_MONITOR = 13;//监控
        public const int ID_CONFIG_CHANNEL = 14;//通讯配置
        public const int ID_OPEN_CHANNEL = 15;
        public const int ID_CLOSE_CHANNEL = 16;
        public const int ID_BASE_CONFIG = 17;//基本参数配置
        public const int ID_SIGNAL_CONFIG = 18;//遥信参数配置
        public const int ID_METER_CONFIG = 19;//遥测参数配置
        public const int ID_CONTROL_CONFIG = 20;//遥控参数配置
        public const int ID_VIEW_BASE = 21;//查看监测装置基本参数
        public const int ID_VIEW_PACKET = 22;//查看监测装置通讯报文
        public const int ID_OPEN_SUCCESS = 23;
        public const int ID_OPEN_FAIL = 24;
        public const int ID_CLOSE_SUCCESS = 25;
        public const int ID_CLOSE_FAIL = 26;
        public const int ID_INTERFACE = 27;
        public const int ID_BAUDRATE = 28;
        public const int ID_IP = 29;
        public const int ID_PORT = 30;
        public const int ID_PROTOCOL = 31;
        public const int ID_BALANCE = 32;
        public const int ID_DEVICE_ADDR = 33;
        public const int ID_STATION_ADDR = 34;
        public const int ID_COMM_PARA = 35;
        public const int ID_DOWNLOAD_SUCCESS = 36;
        public const int ID_UPLOAD_SUCCESS = 37;
        public const int ID_NO = 38;
        public const int ID_NAME = 39;
        public const int ID_TYPE = 40;
        public const int ID_ADDRESS = 41;
        public const int ID_RESOURCE_NAME = 42;
        public const int ID_UPLOAD_CONFIG = 43;
        public const int ID_DOWNLOAD_CONFIG = 44;
        public const int ID_SAVE_CONFIG = 45;
        public const int ID_LOAD_CONFIG = 46;
        public const int ID_ADD_ITEM = 47;
        public const int ID_BEFOREADD_ITEM = 48;
        public const int ID_AFTERADD_ITEM = 49;
        public const int ID_DELETE_ITEM = 50;
        public const int ID_ERROR = 51;
        public const int ID_PLEASE_OPEN = 52;
        public const int ID_CURR_VALUE = 53;
        public const int ID_MODIFY_VALUE = 54;
        public const int ID_UNIT = 55;
        public const int ID_MIN_VALUE = 56;
        public const int ID_MAX_VALUE = 57;
        public const int ID_OUT_OF_BORDER = 58;
        public const int ID_SAVE_PACKET = 59;
        public const int ID_CLEAR_PACKET = 60;
        public const int ID_OPEN_LOC = 61;
        public const int ID_CLOSE_LOC = 62;
        public const int ID_SPRING_LOC = 63;
        public const int ID_BATTERY_LOC = 64;
        public const int ID_OPEN = 65;
        public const int ID_CLOSE = 66;
        public const int ID_ACTIVE_BATTERY = 67;
        public const int ID_CANCEL_ACTIVE = 68;
        public const int ID_DOWNLOAD_FAIL = 69;
        public const int ID_UPLOAD_FAIL = 70;
        public const int ID_SUCCESS = 71;
        public const int ID_VERIFY_FAIL = 72;
        public const int ID_CURVE_CONFIG = 73;
        public const int ID_VIEW_SOE = 74;
        public const int ID_RELAY1_CONFIG = 75;
        public const int ID_RELAY2_CONFIG = 76;
        public const int ID_RELAY3_CONFIG = 77;
        public const int ID_RELAY4_CONFIG = 78;
        public const int ID_ACTIVE_GROUP = 79;
        public const int ID_VALUE = 80;
        public const int ID_TIME_SECOND = 81;
        public const int ID_MULTIPLE = 82;
        public const int ID_ACTION_EVENT = 83;
        public const int ID_ALARM_EVENT = 84;
        public const int ID_SOE_EVENT = 85;
        public const int ID_TIME = 86;
        public const int ID_PHASE = 87;
        public const int ID_GET_EVENT = 88;
        public const int ID_SAVE_EVENT = 89;

        /// <summary>
        /// ID_RUSSIAN (90) is the key for the displayed language name, not a selector; selecting
        /// Russian uses RUSSIAN_LANG (3).
        /// </summary>
        public const int ID_RUSSIAN = 90;//俄语
        public const int ID_GROUP_NO_ERROR = 91;//组序号错误！
        public const int ID_PARA_ERROR = 92;//保护错误
        public const int ID_ACTIVE_SUCCESS  = 93;//激活成功
        public const int ID_CONNECT_CONTROLLER = 94;//请先连接控制器！
        public const int ID_NO_DATA = 95;//无数据。
        public const int ID_NO_ENOUGH_POINT = 96;//点不够。
        public const int ID_NO_POINT = 97;//没点。
        public const int ID_SAVE_CURVE = 98;//保存这条曲线？
        public const int ID_INFO = 99;//提示信息
        public const int ID_CONTINUE = 100;//继续？
        public const int ID_FAIL = 101;//失败
        public const int ID_SUCCESS2 = 102;//成功

        /// <summary>
        /// Builds the table of 102 entries, one per ID_* constant, each holding the Chinese,
        /// English and Russian strings in that argument order. Dictionary.Add throws
        /// ArgumentException on a repeated key, so adding a second entry under an existing ID fails
        /// here at startup.
        /// </summary>
        public static void initDic()
        {
            // A fresh dictionary is made on each call, so calling initDic again discards any
            // entries added to the old one since. References to the old table held elsewhere keep
            // the old object.
            languageDic = new Dictionary<int, CnEnName>();

            languageDic.Add(ID_USERNAME, new CnEnName("用户名", "Username", "Имя"));
            languageDic.Add(ID_PASSWORD, new CnEnName("密码", "Password", "Пароль"));
            languageDic.Add(ID_LOGIN, new CnEnName("登录", "Login", "Авторизация"));
            languageDic.Add(ID_LANGUAGE, new CnEnName("语言", "Language", "Язык"));
            languageDic.Add(ID_CONFIRM, new CnEnName("确定", "Confirm", "подтверждать"));
            languageDic.Add(ID_CANCEL, new CnEnName("取消", "Cancel", "Отмена"));
            languageDic.Add(ID_CHINESE, new CnEnName("中文", "Chinese", "Китайский язык"));
            languageDic.Add(ID_ENGLISH, new CnEnName("英文", "English", "Английский язык"));
            languageDic.Add(ID_PASSWORD_ERR, new CnEnName("密码错误!", "Password Error!", "Ошибка пароля!"));
            languageDic.Add(ID_SYSTEM_NAME, new CnEnName("配网自动化终端维护工具", "FTU Maintain Tool", "Обслуживание терминала автоматизации"));
            languageDic.Add(ID_CHANNEL, new CnEnName("通道", "Channel", "Канал"));
            languageDic.Add(ID_SETTING, new CnEnName("配置", "Setting", "Параметр"));
            languageDic.Add(ID_MONITOR, new CnEnName("监控", "Monitor", "Монитор"));
            languageDic.Add(ID_CONFIG_CHANNEL, new CnEnName("通讯配置", "Config Channel", "Конфигурация канала"));
            languageDic.Add(ID_OPEN_CHANNEL, new CnEnName("打开通道", "Open Channel", "Канал открыт"));
            languageDic.Add(ID_CLOSE_CHANNEL, new CnEnName("关闭通道", "Close Channel", "Канал закрыт"));
            languageDic.Add(ID_BASE_CONFIG, new CnEnName("基本参数", "Base Config", "Базовая конфигурация"));//基本参数
            languageDic.Add(ID_SIGNAL_CONFIG, new CnEnName("遥信", "Remote Signal", "Удаленный сигнал"));//遥信配置
            languageDic.Add(ID_METER_CONFIG, new CnEnName("遥测", "Remote Meter", "Удаленный счётчик"));//遥测配置
            languageDic.Add(ID_CONTROL_CONFIG, new CnEnName("遥控", "Remote Control", "Дистанц. управление"));//遥控配置
            // Entries are not added in numeric ID order (73 and 75 to 78 come before 21). Lookup
            // is by key, so order does not matter; to check coverage, match keys rather than line
            // positions.
            languageDic.Add(ID_CURVE_CONFIG, new CnEnName("曲线", "Curve", "Кривая"));//曲线配置
            languageDic.Add(ID_RELAY1_CONFIG, new CnEnName("定值组1", "Relay Group1", "Группа реле 1"));//定值组1配置
            languageDic.Add(ID_RELAY2_CONFIG, new CnEnName("定值组2", "Relay Group2", "Группа реле 2"));//定值组2配置
            languageDic.Add(ID_RELAY3_CONFIG, new CnEnName("定值组3", "Relay Group3", "Группа реле 3"));//定值组3配置
            languageDic.Add(ID_RELAY4_CONFIG, new CnEnName("定值组4", "Relay Group4", "Группа реле 4"));//定值组4配置
            languageDic.Add(ID_VIEW_BASE, new CnEnName("信息查看", "View Device", "Просмотр устройства"));//信息查看
            languageDic.Add(ID_VIEW_PACKET, new CnEnName("报文监视", "View Packet", "Просмотр пакета"));//报文监视
            languageDic.Add(ID_VIEW_SOE, new CnEnName("事件查看", "View Event", "Посмотр события"));//事件查看
            languageDic.Add(ID_OPEN_SUCCESS, new CnEnName("打开通道成功!", "Open Channel Success!", "Канал успешно открыт!"));
            languageDic.Add(ID_OPEN_FAIL, new CnEnName("打开通道失败!", "Open Channel Failure!", "Не удалось открыть канал!"));
            languageDic.Add(ID_CLOSE_SUCCESS, new CnEnName("关闭通道成功!", "Close Channel Success!", "Канал успешно закрыт!"));
            languageDic.Add(ID_CLOSE_FAIL, new CnEnName("关闭通道失败!", "Close Channel Failure!", "Не удалось закрыть канал!"));
            languageDic.Add(ID_INTERFACE, new CnEnName("通讯接口", "Interface", "интерфейс"));
            languageDic.Add(ID_BAUDRATE, new CnEnName("波特率", "Baudrate", "Скорость"));
            languageDic.Add(ID_IP, new CnEnName("IP", "IP", "IP"));
            languageDic.Add(ID_PORT, new CnEnName("端口", "PORT", "Порт"));
            languageDic.Add(ID_PROTOCOL, new CnEnName("协议", "Protocol", "Протокол"));
            languageDic.Add(ID_BALANCE, new CnEnName("是否平衡", "Balance", "Баланс"));
            languageDic.Add(ID_DEVICE_ADDR, new CnEnName("设备地址", "Device Addr", "Адрес устройства"));
            languageDic.Add(ID_STATION_ADDR, new CnEnName("站地址", "Station Addr", "Адрес станции"));
            languageDic.Add(ID_COMM_PARA, new CnEnName("通讯参数", "Communication Parameter", "Параметры связи"));
            languageDic.Add(ID_DOWNLOAD_SUCCESS, new CnEnName("下载成功!", "Download Success!", "Скачано успешно!"));
            languageDic.Add(ID_UPLOAD_SUCCESS, new CnEnName("上传成功!", "Upload Success!", "Загружено успешно!"));
            languageDic.Add(ID_NO, new CnEnName("序号", "NO.", "номер"));
            languageDic.Add(ID_NAME, new CnEnName("名称", "Name", "Имя"));
            languageDic.Add(ID_TYPE, new CnEnName("类型", "Type", "Тип"));
            languageDic.Add(ID_ADDRESS, new CnEnName("地址", "Address", "Адрес"));
            languageDic.Add(ID_RESOURCE_NAME, new CnEnName("资源名称", "Resource Name", "Имя ресурса"));
            languageDic.Add(ID_UPLOAD_CONFIG, new CnEnName("上传配置", "Upload Config", "загрузить"));
            languageDic.Add(ID_DOWNLOAD_CONFIG, new CnEnName("下载配置", "Download Config", "Скачать"));
            languageDic.Add(ID_SAVE_CONFIG, new CnEnName("保存配置文件", "Save Config", "Сохранить"));
            languageDic.Add(ID_LOAD_CONFIG, new CnEnName("浏览配置文件", "View Config", "Просмотр"));
            languageDic.Add(ID_ADD_ITEM, new CnEnName("添加>>", "Add>>", "Добавить>>"));
            languageDic.Add(ID_BEFOREADD_ITEM, new CnEnName("前插>>", "Before>>", "впереди>>"));
            languageDic.Add(ID_AFTERADD_ITEM, new CnEnName("后插>>", "After>>", "после>>"));
            languageDic.Add(ID_DELETE_ITEM, new CnEnName("删除<<", "Delete<<", "Удалить<<"));
            languageDic.Add(ID_ERROR, new CnEnName("错误", "Error", "Ошибка"));
            languageDic.Add(ID_PLEASE_OPEN, new CnEnName("请先打开通道!", "Please open channel first!", "Сначала откройте канал!"));
            languageDic.Add(ID_CURR_VALUE, new CnEnName("当前值", "Curr Value", "Текущее значение"));
            languageDic.Add(ID_MODIFY_VALUE, new CnEnName("修改值", "Modify Value", "Изм. значение"));
            languageDic.Add(ID_UNIT, new CnEnName("单位", "Unit", "Ед."));
            languageDic.Add(ID_MIN_VALUE, new CnEnName("最小值", "Min Value", "Мин."));
            languageDic.Add(ID_MAX_VALUE, new CnEnName("最大值", "Max Value", "Макс."));
            languageDic.Add(ID_OUT_OF_BORDER, new CnEnName("范围越界!", "Out of border!", "Ограничение превышено!"));
            languageDic.Add(ID_SAVE_PACKET, new CnEnName("保存报文", "Save Packet", "Сохранить"));
            languageDic.Add(ID_CLEAR_PACKET, new CnEnName("清除报文", "Clear Packet", "Очистить"));
            languageDic.Add(ID_OPEN_LOC, new CnEnName("分位", "Open", "Открыть"));
            languageDic.Add(ID_CLOSE_LOC, new CnEnName("合位", "Close", "Закрыть"));
            languageDic.Add(ID_SPRING_LOC, new CnEnName("未储能", "No Energy", "Нет энергии"));
            languageDic.Add(ID_BATTERY_LOC, new CnEnName("电池活化", "Battery", "Батарея"));
            languageDic.Add(ID_OPEN, new CnEnName("分闸", "Open", "Открыть"));
            languageDic.Add(ID_CLOSE, new CnEnName("合闸", "Close", "Закрыть"));
            languageDic.Add(ID_ACTIVE_BATTERY, new CnEnName("活化电池", "Active Battery", "Активация батареи"));
            languageDic.Add(ID_CANCEL_ACTIVE, new CnEnName("取消活化", "Cancel Active", "Деактивировать"));
            languageDic.Add(ID_DOWNLOAD_FAIL, new CnEnName("下载失败!", "Download Fail!", "Скачивание не удалось!"));
            languageDic.Add(ID_UPLOAD_FAIL, new CnEnName("上传失败!", "Upload Fail!", "Загрузка не удалась!"));
            languageDic.Add(ID_SUCCESS, new CnEnName("成功", "success", "Успех"));
            languageDic.Add(ID_VERIFY_FAIL, new CnEnName("校验失败!", "Verify Fail!", "Проверка не удалась!"));
            languageDic.Add(ID_ACTIVE_GROUP, new CnEnName("激活组", "Active Group", "Активная группа"));
            languageDic.Add(ID_VALUE, new CnEnName("值", "Value", "Ценность"));
            languageDic.Add(ID_TIME_SECOND, new CnEnName("Time(S)", "Time(S)", "время(S)"));
            languageDic.Add(ID_MULTIPLE, new CnEnName("Multiples of Pickup", "Multiples of Pickup", "кратность"));
            languageDic.Add(ID_ACTION_EVENT, new CnEnName("Action", "Action", "Действие"));
            languageDic.Add(ID_ALARM_EVENT, new CnEnName("Alarm", "Alarm", "испуг"));
            languageDic.Add(ID_SOE_EVENT, new CnEnName("SOE", "SOE", "SOE"));
            languageDic.Add(ID_TIME, new CnEnName("时间", "Time", "время"));
            languageDic.Add(ID_PHASE, new CnEnName("相", "Phase", "Фаза"));
            languageDic.Add(ID_GET_EVENT, new CnEnName("取得事件","Get Event", "?событие получения"));//取得事件
            languageDic.Add(ID_SAVE_EVENT, new CnEnName("保存事件","Save Event", "сохранить событие"));//保存事件
            
            // Keys 90 to 102 follow the same pattern as the earlier entries, and together with
            // them cover every ID constant exactly once.
            languageDic.Add(ID_RUSSIAN, new CnEnName("俄语", "Russian", "Русский"));
            languageDic.Add(ID_GROUP_NO_ERROR, new CnEnName("组序号错误！","Group NO error!", "?ошибка порядкового номера группы?"));//组序号错误！
            languageDic.Add(ID_PARA_ERROR, new CnEnName("保护错误！","Parameter error!", "Ошибка защиты"));//保护错误！
            languageDic.Add(ID_ACTIVE_SUCCESS, new CnEnName("激活成功！", "Active success!", "Активировать успешно"));//激活成功
            languageDic.Add(ID_CONNECT_CONTROLLER, new CnEnName("先连接控制器！", "Please connect to the controller!", "?контроллер первого подключения."));//	请先连接控制器！
            languageDic.Add(ID_NO_DATA, new CnEnName("无数据！", "No data!", "?Нет данных!"));//无数据。
            languageDic.Add(ID_NO_ENOUGH_POINT, new CnEnName("点不够！", "No enough points!", "?не хватать!"));//点不够。
            languageDic.Add(ID_NO_POINT, new CnEnName("没有点！", "No point!", "?Нет смысла!"));//没点。
            languageDic.Add(ID_SAVE_CURVE, new CnEnName("保存这条曲线！", "Save this curve?", "сохранить эту кривую?"));//保存这条曲线？
            languageDic.Add(ID_INFO, new CnEnName("提示信息", "Info", "сведения"));//提示信息
            languageDic.Add(ID_CONTINUE, new CnEnName("继续?", "Continue?", "Продолжить??"));//继续？
            languageDic.Add(ID_FAIL, new CnEnName("失败！", "Fail!", "неудача?!"));//失败
            languageDic.Add(ID_SUCCESS2, new CnEnName("成功！", "Success!", "успех?!"));//成功
        }

        /// <summary>
        /// True only when nowLanguage is exactly CHINESE_LANG. It is false for Russian and also
        /// while the language is still the unset default of 0.
        /// </summary>
        public static bool isChinese()
        {
            if (nowLanguage == CHINESE_LANG)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// True only when nowLanguage is exactly ENGLISH_LANG. Because isChinese and isEnglish both
        /// return false for Russian and for unset or unknown values, callers cannot use them to
        /// tell those cases apart.
        /// </summary>
        public static bool isEnglish()
        {
            if (nowLanguage == ENGLISH_LANG)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the plain text for nameId in the language held by nowLanguage. For example, with
        /// NowLanguage = 2, getName(ID_LOGIN) finds key 3 and returns the EnName of that entry.
        /// </summary>
        public static String getName(int nameId)
        {
            // The indexer throws KeyNotFoundException for an ID that was never added, so an
            // unknown ID never reaches the empty-string return below. That return happens only if
            // a null entry is stored under an existing key.
            CnEnName cnEnName = languageDic[nameId];
            if (cnEnName == null)
            {
                return "";
            }

            // Chinese and English are matched explicitly; the final else catches every other
            // value. So nowLanguage 3, 0 or 7 all return RuName, e.g. getName(ID_LOGIN) with
            // nowLanguage 0 gives the Russian text of key 3.
            if (nowLanguage == CHINESE_LANG)
            {
                return cnEnName.CnName;
            }
            else if (nowLanguage == ENGLISH_LANG)
            {
                return cnEnName.EnName;
            }
            else
            {
                return cnEnName.RuName;
            }
        }

        /// <summary>
        /// Same lookup as the one-argument form, but the language comes from languageId and
        /// nowLanguage is neither read nor changed. This lets one screen show text in a language
        /// other than the current one, such as labelling each language option in its own language.
        /// An unknown languageId falls through to Russian here too.
        /// </summary>
        public static String getName(int nameId, int languageId)
        {
            CnEnName cnEnName = languageDic[nameId];
            if (cnEnName == null)
            {
                return "";
            }

            if (languageId == CHINESE_LANG)
            {
                return cnEnName.CnName;
            }
            else if (languageId == ENGLISH_LANG)
            {
                return cnEnName.EnName;
            }
            else
            {
                return cnEnName.RuName;
            }
        }

        /// <summary>
        /// Same lookup as getName, but the returned string comes from the entry's getCnLabel,
        /// getEnLabel or getRuLabel method instead of its name properties. It follows the same
        /// language fallback, with Russian for anything other than 1 or 2, and the same exceptions
        /// for a missing table or unknown ID.
        /// </summary>
        public static String getLblName(int nameId)
        {
            CnEnName cnEnName = languageDic[nameId];
            if (cnEnName == null)
            {
                return "";
            }

            if (nowLanguage == CHINESE_LANG)
            {
                return cnEnName.getCnLabel();
            }
            else if (nowLanguage == ENGLISH_LANG)
            {
                return cnEnName.getEnLabel();
            }
            else
            {
                return cnEnName.getRuLabel();
            }
        }

        /// <summary>
        /// Label lookup with an explicit languageId. It ignores nowLanguage in the same way the
        /// two-argument getName does, and it returns an empty string only when the stored entry is
        /// null.
        /// </summary>
        public static String getLblName(int nameId, int languageId)
        {
            CnEnName cnEnName = languageDic[nameId];
            if (cnEnName == null)
            {
                return "";
            }

            if (languageId == CHINESE_LANG)
            {
                return cnEnName.getCnLabel();
            }
            else if (languageId == ENGLISH_LANG)
            {
                return cnEnName.getEnLabel();
            }
            else
            {
                return cnEnName.getRuLabel();
            }
        }
    }
}
