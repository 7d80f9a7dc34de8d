[
 {
  "id": "my_xiaoyan",
  "name": "晓燕女1",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "my_xiaofeng",
  "name": "小峰男2",
  "remark2": "male;05;12;13",
  "type": "男声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "baidu_5",
  "name": "度小娇女3",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "baidu_103",
  "name": "度米朵童声4",
  "remark2": "08",
  "type": "童声",
  "scene": "童声"
 },
 {
  "id": "baidu_106",
  "name": "度博文男5",
  "remark2": "male;05;10",
  "type": "男声",
  "scene": "播报、新闻"
 },
 {
  "id": "base_aisjiuxu",
  "name": "许久男6",
  "remark2": "male;04;16",
  "type": "男声",
  "scene": "解说、专题"
 },
 {
  "id": "base_aisxping",
  "name": "小萍女7",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "baidu_111",
  "name": "度小萌女8",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "base_aisbabyxu",
  "name": "许小宝女童9",
  "remark2": "08",
  "type": "童声",
  "scene": "童声"
 },
 {
  "id": "base_aisjinger",
  "name": "小倩女10",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "baidu_110",
  "name": "度小童女11",
  "remark2": "08",
  "type": "童声",
  "scene": "童声"
 },
 {
  "id": "speech_xiyaof",
  "name": "小妖12",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "speech_gqlanf",
  "name": "小兰女13",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "speech_jjingfp",
  "name": "晶晶女14",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "speech_anonyf",
  "name": "小佚女15",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "speech_yukaim_all",
  "name": "俞老师男16",
  "remark2": "male;04;10",
  "type": "男声",
  "scene": "解说、新闻"
 },
 {
  "id": "xiaoxin",
  "name": "蜡笔小新17",
  "remark2": "08;14;15",
  "type": "童声",
  "scene": "童声、搞笑、模仿"
 },
 {
  "id": "xiaowanzi",
  "name": "小丸子18",
  "remark2": "08;14;15",
  "type": "童声",
  "scene": "童声、搞笑、模仿"
 },
 {
  "id": "dalong",
  "name": "粤语19",
  "remark2": "male;07",
  "type": "男声",
  "scene": "方言"
 },
 {
  "id": "ali_Shanshan",
  "name": "粤语20",
  "remark2": "male;07",
  "type": "男声",
  "scene": "方言"
 },
 {
  "id": "ali_Cuijie",
  "name": "东北话21",
  "remark2": "male;07",
  "type": "男声",
  "scene": "方言"
 },
 {
  "id": "ali_Qingqing",
  "name": "台湾话22",
  "remark2": "woman;07",
  "type": "女声",
  "scene": "方言"
 },
 {
  "id": "ali_Xiaoyue",
  "name": "四川话23",
  "remark2": "woman;07",
  "type": "女声",
  "scene": "方言"
 },
 {
  "id": "WebTTSWS_x2_xiaokun",
  "name": "河南话24",
  "remark2": "male;07",
  "type": "男声",
  "scene": "方言"
 },
 {
  "id": "ali_Xiaoze",
  "name": "湖南话25",
  "remark2": "woman;07",
  "type": "女声",
  "scene": "方言"
 },
 {
  "id": "WebTTSWS_x2_xiaoying",
  "name": "陕西话26",
  "remark2": "woman;07",
  "type": "女声",
  "scene": "方言"
 },
 {
  "id": "aiscatherine",
  "name": "英语27",
  "remark2": "male;09",
  "type": "男声",
  "scene": "外语"
 },
 {
  "id": "ali_Abby",
  "name": "英语28",
  "remark2": "male;09",
  "type": "男声",
  "scene": "外语"
 },
 {
  "id": "ali_Andy",
  "name": "英语29",
  "remark2": "male;09",
  "type": "男声",
  "scene": "外语"
 },
 {
  "id": "ali_Eric",
  "name": "英语30",
  "remark2": "male;09",
  "type": "男声",
  "scene": "外语"
 },
 {
  "id": "aisjohn",
  "name": "英语31",
  "remark2": "male;09",
  "type": "男声",
  "scene": "外语"
 },
 {
  "id": "baidu_0",
  "name": "度女声32",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "baidu_1",
  "name": "度男声33",
  "remark2": "male;05;12;13",
  "type": "男声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "baidu_3",
  "name": "度逍遥34",
  "remark2": "male;05;12;13",
  "type": "男声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "baidu_4",
  "name": "度YY35",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "jd_1",
  "name": "飞飞36",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "WebTTSWS_x3_qige",
  "name": "小洋37",
  "remark2": "male;05;12;13",
  "type": "男声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "WebTTSWS_x2_xiaoshi_cts",
  "name": "小倩38",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "my_xiaoguan",
  "name": "小俊39",
  "remark2": "male;12;13",
  "type": "男声",
  "scene": "促销、彩铃"
 },
 {
  "id": "my_xiaoyuan",
  "name": "程程40",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "my_xiaobin",
  "name": "斌哥41",
  "remark2": "male;12;13",
  "type": "男声",
  "scene": "促销、彩铃"
 },
 {
  "id": "my_yifeng",
  "name": "小光42",
  "remark2": "male;04;05",
  "type": "男声",
  "scene": "解说、播报"
 },
 {
  "id": "my_yuanye",
  "name": "老马43",
  "remark2": "male;04;16",
  "type": "男声",
  "scene": "解说、专题"
 },
 {
  "id": "my_xiaoxue",
  "name": "小薛44",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "my_xiaomeng",
  "name": "瑶瑶45",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "speech_anonyf",
  "name": "小妮46",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "speech_lzyinf",
  "name": "小颍47",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "speech_dlaf",
  "name": "多拉爱梦48",
  "remark2": "08;14;15",
  "type": "童声",
  "scene": "童声、搞笑、模仿"
 },
 {
  "id": "speech_xijunm",
  "name": "小军49",
  "remark2": "male;04;05",
  "type": "男声",
  "scene": "解说、播报"
 },
 {
  "id": "speech_geyou",
  "name": "葛优50",
  "remark2": "male;14;15",
  "type": "男声",
  "scene": "搞笑、模仿"
 },
 {
  "id": "speech_gdgm",
  "name": "郭德纲51",
  "remark2": "male;14;15",
  "type": "男声",
  "scene": "搞笑、模仿"
 },
 {
  "id": "speech_swkm",
  "name": "孙悟空52",
  "remark2": "male;14;15",
  "type": "男声",
  "scene": "搞笑、模仿"
 },
 {
  "id": "speech_hbrinf",
  "name": "快乐智慧53",
  "remark2": "woman;14",
  "type": "女声",
  "scene": "搞笑"
 },
 {
  "id": "speech_zxcm",
  "name": "周星驰54",
  "remark2": "male;14;15",
  "type": "男声",
  "scene": "搞笑、模仿"
 },
 {
  "id": "speech_zzxiangm",
  "name": "赵忠祥55",
  "remark2": "male;15;16",
  "type": "男声",
  "scene": "模仿、专题"
 },
 {
  "id": "speech_feyinf",
  "name": "风吟56",
  "remark2": "woman;11;16",
  "type": "女声",
  "scene": "情感、专题"
 },
 {
  "id": "speech_xjingf_gushi",
  "name": "小静57",
  "remark2": "woman;11",
  "type": "女声",
  "scene": "情感"
 },
 {
  "id": "T_101017",
  "name": "情感女58",
  "remark2": "woman;06;11",
  "type": "女声",
  "scene": "情绪、情感"
 },
 {
  "id": "T_101001",
  "name": "温暖女59",
  "remark2": "woman;11",
  "type": "女声",
  "scene": "情感"
 },
 {
  "id": "T_101018",
  "name": "情感男60",
  "remark2": "male;06;11",
  "type": "男声",
  "scene": "情绪、情感"
 },
 {
  "id": "baidu_5003",
  "name": "亲和男61",
  "remark2": "male;11",
  "type": "男声",
  "scene": "情感"
 },
 {
  "id": "huoshan_zh_female_qingxin",
  "name": "亲和女62",
  "remark2": "woman;11",
  "type": "女声",
  "scene": "情感"
 },
 {
  "id": "T_101010",
  "name": "成熟男63",
  "remark2": "male;04;16",
  "type": "男声",
  "scene": "解说、专题"
 },
 {
  "id": "T_3",
  "name": "活力男64",
  "remark2": "male;12;13",
  "type": "男声",
  "scene": "促销、彩铃"
 },
 {
  "id": "ali_Siyue",
  "name": "思悦65",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "ali_Amei",
  "name": "阿美66",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "ali_Xiaoxue",
  "name": "小雪67",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "ali_Sijing",
  "name": "思婧68",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "ali_Siqi",
  "name": "思琪69",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "ali_Sicheng",
  "name": "思诚70",
  "remark2": "male;05;12;13",
  "type": "男声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "ali_Sitong",
  "name": "思彤71",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "ali_Xiaobei",
  "name": "小北72",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "T_101004",
  "name": "智云男73",
  "remark2": "male;05;10",
  "type": "男声",
  "scene": "播报、新闻"
 },
 {
  "id": "T_1001",
  "name": "智瑜女74",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "T_1002",
  "name": "智聆女75",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "T_1003",
  "name": "智美女76",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "T_1050",
  "name": "Jack77",
  "remark2": "male;09",
  "type": "男声",
  "scene": "外语"
 },
 {
  "id": "T_1051",
  "name": "Rose78",
  "remark2": "woman;09",
  "type": "女声",
  "scene": "外语"
 },
 {
  "id": "my_qianqian",
  "name": "倩倩79",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "WebTTSWS_x2_nannan",
  "name": "楠楠80",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "WebTTSWS_x3_xiaofang",
  "name": "芳芳81",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "my_xiaowei",
  "name": "小魏82",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "ali_Aiqi",
  "name": "艾琪(温柔女)83",
  "remark2": "woman;11",
  "type": "女声",
  "scene": "情感"
 },
 {
  "id": "ali_Aixia",
  "name": "艾夏(亲和女)84",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "ali_Aiyuan",
  "name": "艾媛女85",
  "remark2": "woman;05;12;13",
  "type": "女声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "ali_Aida",
  "name": "艾达86",
  "remark2": "male;05;12;13",
  "type": "男声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "ali_Aixiang",
  "name": "艾祥男87",
  "remark2": "male;05;12;13",
  "type": "男声",
  "scene": "播报、促销、彩铃"
 },
 {
  "id": "ali_Aiwei",
  "name": "艾薇(萝莉女)88",
  "remark2": "08",
  "type": "童声",
  "scene": "童声"
 }
]
