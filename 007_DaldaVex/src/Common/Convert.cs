using System;
using System.Text;

namespace DaldaVex.Common
{
	/// <summary>
	/// Instance members need the tables set up by the constructor; the byte and string helpers in
	/// the first region are static and need no instance.
	/// </summary>
	public class Convert
	{
		/// <summary>
		/// Pairs of entity text and the character it stands for. Only the last step of
		/// Unicode2String_full reads them, replacing each pair in table order.
		/// </summary>
		private string[,] strEscapes;

		public Convert()
		{
			// Column 0 is searched for and column 1 is put in its place.
			strEscapes = new string[,]
			{
				{"&amp;", "&"},
				{"&lt;", "<"},
				{"&gt;", ">"},
				{"&apos;", "'"},
				{"&quot;", "\""},
				{"&nbsp;", " "},
				{"&copy;", "©"},
				{"&reg;", "®"}
			};
			// Two strings of equal purpose whose characters correspond by index. ConvertGB and
			// GetLostGBCode depend on a character at position n in one string pairing with
			// position n in the other.
			strGBCode = new string[]
			{
				"皑蔼爱碍翱袄奥罢坝摆败颁板绊办帮绑谤镑剥饱宝报鲍贝狈备辈钡惫绷笔毕闭币毙编边贬辫辩变标鳖别瘪宾滨濒摈饼并钵拨铂驳卜补财参残惭蚕惨灿仓沧苍舱册侧厕测层诧掺搀蝉缠谗馋产铲阐颤长肠尝偿场厂畅钞车彻陈尘称衬撑诚惩骋痴驰迟耻齿炽冲冲虫宠绸畴筹踌丑厨锄雏橱储础处触传疮闯创锤纯绰词辞赐囱从葱聪丛凑蹿窜错达带贷单郸担掸胆诞弹惮当挡党荡档岛捣导祷盗灯邓涤敌递缔颠点电垫淀钓调迭谍叠钉顶订锭丢东冻动栋斗独犊读赌镀缎锻断兑队对吨钝顿夺堕讹额鹅恶饿儿尔饵贰发罚阀珐钒烦矾贩饭范纺访飞诽费废纷坟愤奋粪风枫疯锋丰冯缝讽凤肤复辐辅抚讣负妇赋缚该钙盖秆赶干赣冈刚纲钢岗皋镐搁鸽阁个铬给宫龚巩贡钩沟够构购蛊顾剐关观馆贯惯广规闺龟归轨诡贵刽柜滚辊锅国过骇韩汉号阂贺鹤横轰红鸿后壶户沪护华哗画话划怀坏欢还环缓唤换涣焕痪黄谎挥辉汇会毁贿诲讳烩秽绘荤浑伙货祸获缉机积击绩鸡讥饥级极辑几挤纪计记际剂蓟济继夹荚颊贾钾价驾坚间监笺缄艰歼拣减俭捡检简茧硷见渐剑涧贱践荐键饯槛溅舰鉴浆蒋桨奖讲将酱娇浇胶骄绞脚侥铰饺矫缴搅较轿阶秸杰结节洁届诫仅尽紧锦谨劲晋进烬荆茎经鲸惊颈径净痉静镜竞纠厩旧驹举剧据锯惧鹃绢决诀绝觉军钧骏开凯碱颗课垦恳抠库裤夸块侩宽况旷矿窥亏岿溃馈扩阔腊蜡来莱赖蓝阑拦澜篮兰栏谰懒览揽缆滥烂捞劳涝乐镭垒泪类离篱里里礼鲤厉励历隶沥丽砾雳俩连涟莲怜联帘镰敛脸炼练链链恋凉粮两谅辆辽疗镣猎邻临鳞凛赁凌铃龄灵领岭刘馏龙咙笼聋陇垄拢娄楼搂篓卢庐芦炉颅卤虏鲁掳陆禄赂录滤驴吕侣屡铝缕绿虑孪峦挛滦乱抡仑伦沦纶轮论罗骡萝逻箩锣络骆妈马玛码蚂骂吗买脉麦卖迈瞒馒蛮满谩猫锚铆贸没霉镁门闷们梦锰谜弥觅幂绵缅庙灭闽悯铭鸣谬么么谋亩纳钠难挠恼脑闹馁内拟腻捻撵酿鸟聂镍啮镊拧狞柠宁泞纽钮农浓脓疟诺欧殴鸥呕沤盘庞赔喷鹏骗飘贫频评凭苹泼颇扑铺朴谱凄栖齐脐骑岂启启气讫弃牵钎铅迁谦签钳钱浅潜谴堑呛枪强蔷墙抢锹乔侨桥壳窍翘窃亲寝钦氢倾轻顷请庆穷琼区趋躯驱龋权颧劝却确鹊让饶扰绕热纫韧认绒荣软锐闰润洒萨鳃赛叁伞丧骚扫涩杀纱筛晒删陕闪缮赡伤赏烧绍赊设慑摄绅沉审婶肾渗声绳胜圣尸师狮诗湿时实蚀识驶视势试饰适释寿兽书枢输赎术数竖树帅双谁税顺说硕烁丝饲怂耸讼颂诵擞苏诉肃虽绥随岁孙笋损缩琐锁獭挞抬态贪摊滩瘫谈坛谭叹汤烫绦涛讨誊腾锑题体屉条贴铁烃听厅铜统头秃涂图团颓蜕扦脱驮驼鸵椭洼袜弯湾顽万网为韦围为违维潍伟苇伪纬卫谓喂温纹闻稳问瓮涡窝挝蜗卧污乌呜诬钨吴无芜坞务误雾硅锡牺习袭铣细戏虾侠峡狭辖厦吓锨鲜纤闲衔贤咸险显现羡线宪县馅献乡厢镶详响项销萧嚣晓啸蝎协挟胁谐携写泄谢泻锌衅兴凶汹绣锈虚须嘘许叙绪续轩悬选癣绚学勋寻询驯讯训逊鸦鸭压哑亚讶烟阉阎颜严盐彦砚厌谚验艳鸯阳扬杨疡养痒样尧摇遥瑶窑谣药钥爷页叶业铱医仪遗彝颐蚁异义诣亿谊忆艺绎译议阴荫银饮隐婴应樱缨鹰荧莹营萤蝇赢颖哟佣拥痈涌咏踊忧优邮犹游铀诱娱鱼渔余舆与语屿驭预狱御誉吁渊鸳员园圆缘辕远愿约悦粤阅岳跃匀郧云陨运晕酝蕴韵扎杂灾载攒暂赞赃脏凿枣灶则责择泽贼赠札轧闸铡栅诈斋债毡斩盏崭辗栈绽战张涨帐胀账赵蛰辙锗这贞针侦诊阵镇争挣狰睁帧郑证只织执职纸滞帜挚质致掷终钟钟肿种众诌轴昼皱骤诛诸猪烛属嘱瞩着贮驻筑铸专砖转赚妆庄装桩壮状锥坠缀赘谆准浊兹资渍综踪总纵邹组诅钻",
				"皚藹愛礙翺襖奧罷壩擺敗頒闆絆辦幫綁謗鎊剝飽寶報鮑貝狽備輩鋇憊繃筆畢閉幣斃編邊貶辮辯變標鼈別癟賓濱瀕擯餅並缽撥鉑駁蔔補財參殘慚蠶慘燦倉滄蒼艙冊側廁測層詫摻攙蟬纏讒饞産鏟闡顫長腸嘗償場廠暢鈔車徹陳塵稱襯撐誠懲騁癡馳遲恥齒熾沖衝蟲寵綢疇籌躊醜廚鋤雛櫥儲礎處觸傳瘡闖創錘純綽詞辭賜囪從蔥聰叢湊躥竄錯達帶貸單鄲擔撣膽誕彈憚當擋黨蕩檔島搗導禱盜燈鄧滌敵遞締顛點電墊澱釣調叠諜疊釘頂訂錠丟東凍動棟鬥獨犢讀賭鍍緞鍛斷兌隊對噸鈍頓奪墮訛額鵝惡餓兒爾餌貳發罰閥琺釩煩礬販飯範紡訪飛誹費廢紛墳憤奮糞風楓瘋鋒豐馮縫諷鳳膚複輻輔撫訃負婦賦縛該鈣蓋稈趕幹贛岡剛綱鋼崗臯鎬擱鴿閣個鉻給宮龔鞏貢鈎溝夠構購蠱顧剮關觀館貫慣廣規閨龜歸軌詭貴劊櫃滾輥鍋國過駭韓漢號閡賀鶴橫轟紅鴻後壺戶滬護華嘩畫話劃懷壞歡還環緩喚換渙煥瘓黃謊揮輝彙會毀賄誨諱燴穢繪葷渾夥貨禍獲緝機積擊績雞譏饑級極輯幾擠紀計記際劑薊濟繼夾莢頰賈鉀價駕堅間監箋緘艱殲揀減儉撿檢簡繭鹼見漸劍澗賤踐薦鍵餞檻濺艦鑒漿蔣槳獎講將醬嬌澆膠驕絞腳僥鉸餃矯繳攪較轎階稭傑結節潔屆誡僅盡緊錦謹勁晉進燼荊莖經鯨驚頸徑淨痙靜鏡競糾廄舊駒舉劇據鋸懼鵑絹決訣絕覺軍鈞駿開凱堿顆課墾懇摳庫褲誇塊儈寬況曠礦窺虧巋潰饋擴闊臘蠟來萊賴藍闌攔瀾籃蘭欄讕懶覽攬纜濫爛撈勞澇樂鐳壘淚類離籬裡裏禮鯉厲勵曆隸瀝麗礫靂倆連漣蓮憐聯簾鐮斂臉煉練鍊鏈戀涼糧兩諒輛遼療鐐獵鄰臨鱗凜賃淩鈴齡靈領嶺劉餾龍嚨籠聾隴壟攏婁樓摟簍盧廬蘆爐顱鹵虜魯擄陸祿賂錄濾驢呂侶屢鋁縷綠慮孿巒攣灤亂掄侖倫淪綸輪論羅騾蘿邏籮鑼絡駱媽馬瑪碼螞罵嗎買脈麥賣邁瞞饅蠻滿謾貓錨鉚貿沒黴鎂門悶們夢錳謎彌覓冪綿緬廟滅閩憫銘鳴謬麼麽謀畝納鈉難撓惱腦鬧餒內擬膩撚攆釀鳥聶鎳齧鑷擰獰檸甯濘紐鈕農濃膿瘧諾歐毆鷗嘔漚盤龐賠噴鵬騙飄貧頻評憑蘋潑頗撲鋪樸譜淒棲齊臍騎豈啓啟氣訖棄牽釺鉛遷謙簽鉗錢淺潛譴塹嗆槍強薔牆搶鍬喬僑橋殼竅翹竊親寢欽氫傾輕頃請慶窮瓊區趨軀驅齲權顴勸卻確鵲讓饒擾繞熱紉韌認絨榮軟銳閏潤灑薩鰓賽三傘喪騷掃澀殺紗篩曬刪陝閃繕贍傷賞燒紹賒設懾攝紳沈審嬸腎滲聲繩勝聖屍師獅詩濕時實蝕識駛視勢試飾適釋壽獸書樞輸贖術數豎樹帥雙誰稅順說碩爍絲飼慫聳訟頌誦擻蘇訴肅雖綏隨歲孫筍損縮瑣鎖獺撻擡態貪攤灘癱談壇譚歎湯燙縧濤討謄騰銻題體屜條貼鐵烴聽廳銅統頭禿塗圖團頹蛻扡脫馱駝鴕橢窪襪彎灣頑萬網為韋圍爲違維濰偉葦僞緯衛謂餵溫紋聞穩問甕渦窩撾蝸臥汙烏嗚誣鎢吳無蕪塢務誤霧矽錫犧習襲銑細戲蝦俠峽狹轄廈嚇鍁鮮纖閑銜賢鹹險顯現羨線憲縣餡獻鄉廂鑲詳響項銷蕭囂曉嘯蠍協挾脅諧攜寫洩謝瀉鋅釁興兇洶繡鏽虛須噓許敘緒續軒懸選癬絢學勳尋詢馴訊訓遜鴉鴨壓啞亞訝煙閹閻顔嚴鹽彥硯厭諺驗豔鴦陽揚楊瘍養癢樣堯搖遙瑤窯謠藥鑰爺頁葉業銥醫儀遺彜頤蟻異義詣億誼憶藝繹譯議陰蔭銀飲隱嬰應櫻纓鷹熒瑩營螢蠅贏穎喲傭擁癰湧詠踴憂優郵猶遊鈾誘娛魚漁餘輿與語嶼馭預獄禦譽籲淵鴛員園圓緣轅遠願約悅粵閱嶽躍勻鄖雲隕運暈醞蘊韻紮雜災載攢暫贊贓髒鑿棗竈則責擇澤賊贈劄軋閘鍘柵詐齋債氈斬盞嶄輾棧綻戰張漲帳脹賬趙蟄轍鍺這貞針偵診陣鎮爭掙猙睜幀鄭證隻織執職紙滯幟摯質緻擲終鍾鐘腫種衆謅軸晝皺驟誅諸豬燭屬囑矚著貯駐築鑄專磚轉賺妝莊裝樁壯狀錐墜綴贅諄準濁茲資漬綜蹤總縱鄒組詛鑽"
			};
		}
		
		#region Unicode前缀部分
		public static byte[] ToBytes(string strSource)
		{ 
			// Encoding.Default is the ANSI code page on .NET Framework and UTF-8 on .NET Core, so
			// the bytes depend on the runtime and machine.
			return Encoding.Default.GetBytes(strSource);
		}
		public static string ToString(byte[] byteSource)
		{ 
			System.Text.Decoder d = Encoding.Default.GetDecoder(); 
			// The output buffer is sized by the decoder's own count, so multi-byte sequences
			// produce exactly as many chars as needed.
			char[] chars = new Char[d.GetCharCount(byteSource, 0, byteSource.Length)]; 
			d.GetChars(byteSource, 0, byteSource.Length, chars, 0); 
			return new string(chars); 
			
		}
		
		public static string ToString(byte[] byteSource, int nStart)
		{ 
			System.Text.Decoder d = Encoding.Default.GetDecoder(); 
			// nStart must lie within the array; the length runs from nStart to the end.
			char[] chars = new Char[d.GetCharCount(byteSource, nStart, byteSource.Length - nStart)]; 
			d.GetChars(byteSource, nStart, byteSource.Length - nStart, chars, 0); 
			return new string(chars); 
		}
		
		public static string ToString(byte[] byteSource, int nStart, int nLen)
		{ 
			System.Text.Decoder d = Encoding.Default.GetDecoder(); 
			// nStart and nLen must describe a range inside the array, or the decoder throws.
			char[] chars = new Char[d.GetCharCount(byteSource, nStart, nLen)]; 
			d.GetChars(byteSource, nStart, nLen, chars, 0); 
			return new string(chars); 
		}
		#endregion

		/// <summary>
		///	解码Unicode
		/// </summary>
		/// <param name="strUnicode">待解码字符串</param>
		/// <returns>解码后字符串</returns>
		public string Unicode2String(string strUnicode, bool bFull)
		{
			// The bFull flag selects between decoding everything and leaving comment text
			// untouched.
			if(bFull)
			{
				return Unicode2String_full(strUnicode);
			}
			else
			{
				return Unicode2String_part(strUnicode);
			}
		}

		private string Unicode2String_part(string strUnicode)
		{
			string strResult = "";
			int nPos;
			while(strUnicode.Length > 0)
			{
				nPos = strUnicode.IndexOf("/*");
				if(nPos >= 0)
				{
					int nPos2 = strUnicode.IndexOf("*/", nPos + 2);
					if(nPos2 > 0)
					{
						strResult += Unicode2String_part_sub(strUnicode.Substring(0, nPos));
						strResult += strUnicode.Substring(nPos, nPos2 - nPos + 2);
						strUnicode = strUnicode.Substring(nPos2 + 2);
						continue;
					}
				}
				strResult += Unicode2String_part_sub(strUnicode);
				break;
			}
			return strResult;
		}
		/// <summary>
		/// The text before each "//" is decoded. The comment itself, through its "\r\n", is copied
		/// unchanged. A line comment ends only at "\r\n"; if there is none, everything from "//" to
		/// the end is kept as is.
		/// </summary>
		private string Unicode2String_part_sub(string strUnicode)
		{
			string strResult = "";
			int nPos;
			while(strUnicode.Length > 0)
			{
				nPos = strUnicode.IndexOf("//");
				if(nPos >= 0)
				{
					strResult += Unicode2String_full(strUnicode.Substring(0, nPos));
					int nPos2 = strUnicode.IndexOf("\r\n", nPos + 2);
					if(nPos2 > 0)
					{
						strResult += strUnicode.Substring(nPos, nPos2 - nPos + 2);
						strUnicode = strUnicode.Substring(nPos2 + 2);
						continue;
					}
					else
					{
						strResult += strUnicode.Substring(nPos);
						break;
					}
				}
				else
				{
					strResult += Unicode2String_full(strUnicode);
					break;
				}
			}
			return strResult;
		}
		private string Unicode2String_full(string strUnicode)
		{
			int nPos;
			string strCrt, strDec;

			// "&#NN;" forms of up to three digits are turned into "%XX" first, so the '%' pass below
			// decodes them; longer ones, such as "&#20013;", are left to the '#' pass.
			strUnicode = UTF82Unicode(strUnicode);

			// The loop needs four characters after "\U". Replace changes every copy of that escape
			// at once, and the search then continues one character on.
			nPos =strUnicode.IndexOf("\\U");
			while((nPos >= 0)&&(nPos + 6 <= strUnicode.Length))
			{
				strCrt = strUnicode.Substring(nPos + 2, 4);
				strUnicode = strUnicode.Replace("\\U" + strCrt, Unicode2String_hex(strCrt, enumFormat.enumUnicode));
				nPos = strUnicode.IndexOf("\\U", nPos + 1);
			}
			nPos =strUnicode.IndexOf("\\u");
			while((nPos >= 0)&&(nPos + 6 <= strUnicode.Length))
			{
				strCrt = strUnicode.Substring(nPos + 2, 4);
				strUnicode = strUnicode.Replace("\\u" + strCrt, Unicode2String_hex(strCrt, enumFormat.enumUnicode));
				nPos = strUnicode.IndexOf("\\u", nPos + 1);
			}
			// Decimal references are handled here. '#' and ';' may be at most six characters
			// apart, which allows up to five digits.
			nPos = strUnicode.IndexOf("#");
			while((nPos >= 0) && (nPos + 2 <= strUnicode.Length))
			{
				int endsole;
				endsole = strUnicode.IndexOf(";", nPos);
				if ((endsole > nPos) && ((endsole - nPos) <= 6))
				{
					strCrt = strUnicode.Substring(nPos + 1, endsole - nPos - 1);
					// Unicode2String_dec returns its input unchanged when parsing fails, so
					// equality with the input means "not a number".
					strDec = Unicode2String_dec(strCrt );
					if( strDec.CompareTo(strCrt) != 0 )
					{
						// An "&#N;" entity loses its '&' with it.
						string strEntity = "#" + strCrt + ";";
						if (nPos > 0 && strUnicode[nPos - 1] == '&')
						{
							strEntity = "&" + strEntity;
							nPos--;
						}
						strUnicode = strUnicode.Replace(strEntity, strDec);
						// The scan resumes after the inserted text, so a '#' produced by decoding
						// is not read again.
						nPos = nPos + strDec.Length;
					}
					else
					{
						// When the text is not a number, the scan moves past "#...;" and leaves it
						// as is.
						nPos = nPos + strCrt.Length + 2;
					}
					nPos = strUnicode.IndexOf("#", nPos);
					continue ;
				}
				nPos = strUnicode.IndexOf("#", nPos + 1);
			}

			nPos = strUnicode.IndexOf("%");
			while((nPos >= 0)&&(nPos + 3 <= strUnicode.Length))
			{
				// A '%' not followed by two hex digits is plain text, as in "50%off".
				if(!Uri.IsHexDigit(strUnicode[nPos + 1]) || !Uri.IsHexDigit(strUnicode[nPos + 2]))
				{
					nPos = strUnicode.IndexOf("%", nPos + 1);
					continue;
				}
				// The value 56 is '8', so this branch is taken when the first byte's high bit is
				// set and another "%XX" follows. Such a byte starts a multi-byte sequence.
				if((strUnicode[nPos + 1] >= 56)&&
								(nPos + 6 <= strUnicode.Length)&&
								(strUnicode[nPos + 3] == '%'))
				{
					// A lead byte of E or e followed by two more "%XX" groups is read as a
					// three-byte UTF-8 sequence.
					if((strUnicode[nPos + 1] == 'E')||
						(strUnicode[nPos + 1] == 'e'))
					{
						if((nPos + 9 <= strUnicode.Length)&&
							strUnicode[nPos + 6] == '%')
						{
							// The pairs are written in reverse order because Unicode2String_hex
							// fills its bytes from the end. For example, "%E4%B8%AD" gives
							// "ADB8E4", which is rebuilt as E4,B8,AD and decoded as UTF-8.
							strCrt = strUnicode.Substring(nPos + 7, 2)+
								strUnicode.Substring(nPos + 4, 2)+
								strUnicode.Substring(nPos + 1, 2);
							strUnicode = strUnicode.Replace(strUnicode.Substring(nPos, 9),
								Unicode2String_hex(strCrt, enumFormat.enumUTF8));
							nPos = strUnicode.IndexOf("%", nPos + 1);
							continue;
						}
					}
					// Otherwise two bytes are decoded with the system code page. "%B0%A1" gives
					// "A1B0", which is rebuilt as B0,A1.
					strCrt = strUnicode.Substring(nPos + 4, 2)+
						strUnicode.Substring(nPos + 1, 2);
					strUnicode = strUnicode.Replace(strUnicode.Substring(nPos, 6),
						Unicode2String_hex(strCrt, enumFormat.enumDefault));
				}
				else
				{
					// A single byte below 0x80, or one with no partner, is decoded on its own with
					// the system code page.
					strCrt = strUnicode.Substring(nPos + 1, 2);
					strUnicode = strUnicode.Replace(strUnicode.Substring(nPos, 3),
						Unicode2String_hex(strCrt, enumFormat.enumDefault));
				}
				nPos = strUnicode.IndexOf("%", nPos + 1);
			}
			// The named entities go last, so an entity produced by an earlier pass is also
			// replaced.
			for(int i = 0; i < this.strEscapes.GetLength(0); i++)
			{
				strUnicode = strUnicode.Replace(strEscapes[i, 0], strEscapes[i, 1]);
			}
			return strUnicode;
		}
		public enum enumFormat
		{
			enumDefault,
			enumUnicode,
			enumUTF8,
			enumToGB2132,
			enumToGB18030,
		}
		private string Unicode2String_hex(string strUnicode, enumFormat enumf)
		{
			string strCheck = (string)strUnicode.Clone();
			// The uppercase copy is used only for the digit check; the bytes are parsed from the
			// original string.
			strCheck = strCheck.ToUpper();
			if (((strUnicode.Length != 4)&&(strUnicode.Length != 2)&&(strUnicode.Length != 6)))
			{
				return "\\u" + strUnicode;
			}
			for(int i = 0; i < strUnicode.Length; i++)
			{
				if(((strCheck[i] < '0')||(strCheck[i] > '9'))&&((strCheck[i] < 'A')||(strCheck[i] > 'F')))
				{
					return "\\u" + strUnicode;
				}
			}
			byte[] varCharBytes;
			if (strUnicode.Length == 4)
			{
				varCharBytes = new byte[2];
				// The first pair becomes the high byte, because Encoding.Unicode reads bytes
				// little-endian.
				varCharBytes[1] = System.Convert.ToByte(strUnicode.Substring(0, 2), 16);
				varCharBytes[0] = System.Convert.ToByte(strUnicode.Substring(2, 2), 16);
			}
			else if(strUnicode.Length == 6)
			{
				varCharBytes = new byte[3];
				// The bytes come out in the reverse of the text's pair order; the '%' pass writes
				// the pairs reversed so this restores the order they had on the wire.
				varCharBytes[2] = System.Convert.ToByte(strUnicode.Substring(0, 2), 16);
				varCharBytes[1] = System.Convert.ToByte(strUnicode.Substring(2, 2), 16);
				varCharBytes[0] = System.Convert.ToByte(strUnicode.Substring(4, 2), 16);
			}
			else
			{
				varCharBytes = new byte[1];
				varCharBytes[0] = System.Convert.ToByte(strUnicode.Substring(0, 2), 16);
			}
			switch(enumf)
			{
				case enumFormat.enumUTF8:
					return Encoding.UTF8.GetString(varCharBytes);
				case enumFormat.enumUnicode:					
					return Encoding.Unicode.GetString(varCharBytes);					
				default:					
					return Encoding.Default.GetString(varCharBytes);
			}
		}

		private string Unicode2String_dec(string strUnicode)
		{
			try
			{
				// The number becomes one UTF-16 unit split into low and high bytes. For example
				// 20013 gives 20013/256=78 (4E) and 20013%256=45 (2D), which is U+4E2D.
				UInt32 varUnicodePoint = System.Convert.ToUInt32(strUnicode, 10);

				byte[] varCharBytes = new byte[2];

				varCharBytes[1] = (byte)(varUnicodePoint / (UInt32)256);
				varCharBytes[0] = (byte)(varUnicodePoint % (UInt32)256);

				return Encoding.Unicode.GetString(varCharBytes);
			}
			catch
			{
				// Text that is not a number, including overflow, is returned unchanged; the caller
				// relies on this.
				return strUnicode;
			}
		}

		/// <summary>
		///		strText为GB2312或UTF-8类型-字符串，将其转换为Unicode字符串或UTF-8类型字符串，并将所得字符串以文字形式返回
		/// </summary>
		/// <param name="strText">部分Unicode字符串</param>
		/// <returns>部分GB2312或UTF-8类型字符串</returns>
		public string String2Unicode(string strText, enumFormat enumf, bool bFull)
		{
			// In part mode, comments are skipped the same way as in Unicode2String.
			if(bFull)
			{
				return String2Unicode_full(strText, enumf);
			}
			else
			{
				return String2Unicode_part(strText, enumf);
			}			
		}
		public string String2UTF8(string strText)
		{
			// Every byte is written as "%" plus two lowercase hex digits, ASCII included. For
			// example, "A" gives "%41" and "é" gives "%c3%a9".
			byte[] varCharBytes = System.Text.Encoding.UTF8.GetBytes(strText);
			string strResult = "";
			for(int i = 0; i < varCharBytes.Length; i++)
			{
				string strCrt = System.Convert.ToString(varCharBytes[i], 16);
				if(strCrt.Length == 1)
				{
					strResult += "%0" + strCrt;
				}
				else
				{
					strResult += "%" + strCrt;
				}
			}
			return strResult;
		}
		private string String2Unicode_full(string varStr, enumFormat enumf)
		{
			// For the two table conversions no escaping is done; the characters are swapped
			// through ConvertGB.
			if((enumf == enumFormat.enumToGB2132)||
				(enumf == enumFormat.enumToGB18030))
			{
				return ConvertGB(varStr, enumf);
			}
			for(int i = 0; i < varStr.Length; i++)
			{
				// Only codes above 128 are encoded, so ASCII and code 128 itself pass through.
				if(varStr[i] > 128)
				{
					byte[] varCharBytes;
					string strCrt;
					// A character outside the basic plane is a surrogate pair: \u escapes take
					// each half, UTF-8 takes the pair as one character.
					int nLen = 1;
					switch(enumf)
					{
						case enumFormat.enumUnicode:
							varCharBytes = BitConverter.GetBytes(varStr[i]);
							strCrt = "\\u";
							for(int j = 1; j >= 0; j--)
							{
								string strTemp = System.Convert.ToString(varCharBytes[j], 16);
								if(strTemp.Length == 1)
								{
									strCrt += "0";
								}
								strCrt += strTemp;
							}
							break;
						case enumFormat.enumDefault:
							varCharBytes = System.Text.Encoding.Default.GetBytes(varStr.Substring(i, 1));
							// Only characters that the system code page writes as two bytes are
							// escaped; all other characters are skipped unchanged.
							if(varCharBytes.Length == 2)
							{
								strCrt = "";
								for(int j = 0; j < 2; j++)
								{
									string strTemp = System.Convert.ToString(varCharBytes[j], 16);
									if(strTemp.Length == 1)
									{
										strCrt += "%0" + strTemp;
									}
									else
									{
										strCrt += "%" + strTemp;
									}
								}
							}
							else
							{
								continue;
							}
							break;
						case enumFormat.enumUTF8:
							// Both halves of a surrogate pair go to the encoder together, so they
							// produce one four-byte sequence.
							nLen = char.IsSurrogatePair(varStr, i) ? 2 : 1;
							varCharBytes = System.Text.Encoding.UTF8.GetBytes(varStr.Substring(i, nLen));
							strCrt = "";
							for(int j = 0; j < varCharBytes.Length; j++)
							{
								string strTemp = System.Convert.ToString(varCharBytes[j], 16);
								if(strTemp.Length == 1)
								{
									strCrt += "%0" + strTemp;
								}
								else
								{
									strCrt += "%" + strTemp;
								}
							}
							break;
						default:
							strCrt = varStr.Substring(i, 1);
							break;
					}

					// Replace changes every copy of that character at once. The escape that
					// replaces it is all ASCII, so later positions never match it again.
					varStr = varStr.Replace(varStr.Substring(i, nLen), strCrt);
				}
			}
			return varStr;
		}

		private string String2Unicode_part(string strText, enumFormat enumf)
		{
			string strResult = "";
			int nPos;
			while(strText.Length > 0)
			{
				nPos = strText.IndexOf("/*");
				if(nPos >= 0)
				{
					int nPos2 = strText.IndexOf("*/", nPos + 2);
					if(nPos2 > 0)
					{
						strResult += String2Unicode_part_sub(strText.Substring(0, nPos), enumf);
						strResult += strText.Substring(nPos, nPos2 - nPos + 2);
						strText = strText.Substring(nPos2 + 2);
						continue;
					}
				}
				strResult += String2Unicode_part_sub(strText, enumf);
				break;
			}
			return strResult;
		}
		/// <summary>
		/// Mirrors Unicode2String_part_sub: text before "//" is encoded and the comment through
		/// "\r\n" is kept.
		/// </summary>
		private string String2Unicode_part_sub(string strText, enumFormat enumf)
		{
			string strResult = "";
			int nPos;
			while(strText.Length > 0)
			{
				nPos = strText.IndexOf("//");
				if(nPos >= 0)
				{
					strResult += String2Unicode_full(strText.Substring(0, nPos), enumf);
					int nPos2 = strText.IndexOf("\r\n", nPos + 2);
					if(nPos2 > 0)
					{
						strResult += strText.Substring(nPos, nPos2 - nPos + 2);
						strText = strText.Substring(nPos2 + 2);
						continue;
					}
					else
					{
						strResult += strText.Substring(nPos);
						break;
					}
				}
				else
				{
					strResult += String2Unicode_full(strText, enumf);
					break;
				}
			}
			return strResult;
		}
		/// <summary>
		/// The input must be 0 to 255, which UTF82Unicode ensures. Adding 7 moves 10 to 15 past the
		/// punctuation to 'A' to 'F'; for example, 255 gives "FF".
		/// </summary>
		private string Dec2HexString(string strDec)
		{
			int intDec = int.Parse(strDec);
			string strResult = "";
			int c1 = intDec / 16;
			if(c1 > 9) c1 += 7;
			int c2 = intDec % 16;
			if(c2 > 9) c2 += 7;
			strResult += (char)(c1 + 48);
			strResult += (char)(c2 + 48);
			return strResult;
		}

		private string UTF82Unicode(string strUnicode)
		{
			int nPos = 0;
			while((nPos >= 0))
			{
				nPos = strUnicode.IndexOf("&#", nPos);
				if(nPos >= 0)
				{
					int endsole, nDec;
					endsole = strUnicode.IndexOf(";", nPos);
					// Only a decimal number below 256 fits the two hex digits; other forms, such
					// as "&#300;", "&#x4;" or "&#;", are left to the '#' pass.
					if((endsole > nPos) && (endsole - nPos <= 5) &&
						int.TryParse(strUnicode.Substring(nPos + 2, endsole - nPos - 2), System.Globalization.NumberStyles.None, null, out nDec) && (nDec < 256))
					{
						string strCrt = strUnicode.Substring(nPos, endsole - nPos + 1);
						// Dec2HexString yields exactly two hex digits, for example "&#65;" gives
						// 65/16=4 and 65%16=1, so "%41".
						strUnicode = strUnicode.Replace(strCrt, "%" + Dec2HexString(strCrt.Substring(2, strCrt.Length - 3)));
						// The inserted "%XX" is three characters long, so the search moves past
						// it.
						nPos += 3;
					}
					else
					{
						nPos += 2;
					}
				}
			}
			return strUnicode;
		}

		//FTCode		GB2312-80 or GB2312-80-HK 草
		//JTCode		GB18030
		#region GB编码部分
		string[] strGBCode;

		public string ConvertGB(string strText, enumFormat enumf)
		{
			if((enumf == enumFormat.enumToGB2132)||
				(enumf == enumFormat.enumToGB18030))
			{
				string strResult = "";
				for(int i = 0; i < strText.Length; i++)
				{
					// Only codes above 10000 are looked up; all other characters are copied as
					// they are.
					if(strText[i] > 10000)
					{
						// enumToGB2132 looks up the character in table 1 and takes table 0's
						// character at that index; enumToGB18030 does the reverse. A character
						// that occurs twice maps from its first position.
						int nPos = strGBCode[(enumf == enumFormat.enumToGB2132)?(1):(0)].IndexOf(strText[i]);
						if(nPos >= 0)
						{
							strResult += strGBCode[(enumf == enumFormat.enumToGB2132)?(0):(1)][nPos];
							continue;
						}
					}
					strResult += strText[i];
				}
				return strResult;
			}
			else
			{
				return strText;
			}
		}
		/// <summary>
		/// The two strings are a pairing to check character by character. Unequal lengths give -1.
		/// </summary>
		public int GetLostGBCode(string strJTCode, string strFTCode, out string strLostJTCode, out string strLostFTCode)
		{
			strLostJTCode = string.Empty;
			strLostFTCode = string.Empty;

			if(strJTCode.Length == strFTCode.Length)
			{
				string strCheckJTCode = "";
				string strCheckFTCode = "";
				for(int i = 0; i < strJTCode.Length; i++)
				{
					// Positions where the two strings agree are left out.
					if(strJTCode[i] != strFTCode[i])
					{
						strCheckJTCode += strJTCode[i];
						strCheckFTCode += strFTCode[i];
					}
				}

				for(int i = 0; i < strCheckJTCode.Length; i++)
				{
					// A pair is reported when its first character is absent from table 0 or its
					// second from table 1. Only presence is checked, not whether the two share an
					// index.
					if((strGBCode[0].IndexOf(strCheckJTCode[i]) < 0)||
						(strGBCode[1].IndexOf(strCheckFTCode[i]) < 0))
					{
						strLostJTCode += strCheckJTCode[i];
						strLostFTCode += strCheckFTCode[i];
					}
				}
				// The result is the number of reported pairs, with the characters returned in the
				// out strings.
				return strLostJTCode.Length;
			}
			return -1;
		}
		#endregion
	}
}
