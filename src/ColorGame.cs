/*
 * Runs a sliding-panel colour puzzle on a grid where one cell is empty: dragging from the empty
 * cell to a neighbouring panel slides that panel in and moves its colour one step forward, and the
 * stage is cleared when the summed colour offsets reach zero. LoadData parses a tagged byte
 * stream, and AutoCreate builds a stage by walking the empty cell through seeded random moves.
 * Both create the "x_y" named blocks under BlockNode, fill mFloorInfo and mExtenInfo, compute
 * mColorScoreMax and set the starting empty cell. Update dispatches on the mRnum phase: in GAME,
 * touchMove picks a target cell and moveFloor animates and commits the slide and records it in
 * mUserStroke; in TRACE, moveTrace replays mSysStroke with a hand marker and an eased speed.
 * Callers load a stage, then call ResetGame (which copies the score and sets READY), then
 * GameStart, and later one of the trace starters.
 */
using UnityEngine;

using System;
using System.IO;

//=============================================
//	ゲーム内処理用クラス
//=============================================


//カラーパネルのタップ時のスクリプト
public class ColorGame : MonoBehaviour {

	//--------------------------------
	//	構造体
	//--------------------------------
	public struct STROKE_INFO{
		/// <summary>
		/// One grid cell of a stroke, column x and row y, held as char values cast from int cell
		/// indices.
		/// </summary>
		public char x;
		public char y;
	}

	//--------------------------------
    //	列挙
    //--------------------------------
	//フェーズ
	private enum ERNUM{
		/// <summary>
		/// Phase held in mRnum. Update acts only on READY, GAME and TRACE. GameFinish and a zero
		/// score set OVER, and a finished replay sets TRACE_WAIT.
		/// </summary>
		NONE = 0,				//未定義
		LOAD,					//データロード
		READY,					//準備完了
		START, START_WAIT,		//スタート演出
		GAME,					//ゲーム中
		OVER, OVER_WAIT,		//ゲームオーバー演出
		TRACE,					//トレース再生中
		TRACE_WAIT,				//トレース再生まち
	};

	//--------------------------------
	//	定数
	//--------------------------------
	static float[] bai_tbl = {
		2f, 1.5f, 1f, 0.5f, 0.3f, 0.25f,
	};	
	/// <summary>
	/// Per-rate trace timing tables indexed by mPlayRate. The steady step time is FloorMoveTime
	/// divided by bai_tbl, so a higher index means a slower replay, and add_tbl is the base of the
	/// eased step time near the start and end. Each add_tbl entry is close to 1/15 divided by its
	/// bai_tbl entry (1/15 / 2 ≈ 0.0333 against 0.0335), so with the default FloorMoveTime the
	/// eased time meets the steady one. Index 5 is reached only through DemoTrace.
	/// </summary>
	static float[] add_tbl = {
		0.0335f, 0.0447f, 0.067f,0.134f,0.2233f,0.268f,
	};

	//--------------------------------
	//	変数
	//--------------------------------
	//モード関係
	private ERNUM				mRnum;						//ゲームフェーズ判別用
	private Camera				mCamera;					//カメラ

	//プレハブ
	public GameObject			FloorPanel;					//床のプレハブ

	//ステージ情報
	private BlockInfo			mBlockInfo;					//BlockInfo用インスタンス
	/// <summary>
	/// Indexed [x,y]. A panel cell has the PANEL bit and keeps its colour number in the COL_MASK
	/// bits; a cell without the PANEL bit is the empty cell that panels slide into.
	/// </summary>
	private BlockInfo.EWALL_FLAG[,]	mFloorInfo;				//床情報の保存先
	/// <summary>
	/// Per-cell extension flags, indexed [x,y]. touchMove reads their T_MASK one-way markers, and
	/// LoadData turns START into E_FLOOR.
	/// </summary>
	private BlockInfo.EEXTN_FLAG[,]	mExtenInfo;				//周辺情報の保存先
	private BlockInfo.EWALL_FLAG[,]	mSWallInfo;				//壁情報の保存先
	private GameObject			mBlockNode;					//床ブロック親ノード
	private GameObject			mExtenNode;					//エクステンション親ノード
	private GameObject			mEffectNode;				//エフェクト親ノード
	private GameObject			mStageRoot;					//ステージ制御用親ノード
	/// <summary>
	/// The empty cell's path during play. Entry i is where it sat before slide i+1, and entry
	/// GameStrokeCount is its current cell. moveFloor stops recording at 999 strokes, so writes
	/// stay inside the 1001 slots.
	/// </summary>
	private STROKE_INFO[]		mUserStroke = new STROKE_INFO[1001];
	/// <summary>
	/// Subtracted from the touched row in touchMove, so it shifts which grid row a touch maps to.
	/// </summary>
	public  float				mOffsetY = 0f;				//表示オフセット(カメラ移動に合わせて変更する用
	//時間関係
	public  float				FloorMoveTime = 1f/15f;			//床の移動にかかる時間
	/// <summary>
	/// Duration of the slide in progress. It is reloaded from FloorMoveTime when a slide completes
	/// and in ResetGame, so a changed FloorMoveTime takes effect at the next slide.
	/// </summary>
	private float				mFloorMoveTime;				//床の移動にかかる時間
	private float				mCameraMoveTime = 1f;		//カメラの移動にかかる時間
	private float				mCameraWarpTime = 0.5f;		//カメラのワープにかかる時間
	public  float				CameraMoveTime = 1f;		//カメラの移動にかかる時間
	//ステージ情報
	private int					mStageW = 0;				//ステージ幅
	private int					mStageH = 0;				//ステージ高さ
	private int					mPanelCol;					//カラーパネル移動データの色数
	private int					mColIndex = 0;				//ステージ色のインデックス
	private int					mStrokeVal;					//自動生成時に使用するストローク数
	//入力関係
	private bool				mTouch;						//入力の記録用
	//床移動：方式１用
	private Vector3				mFloorPos = new Vector3(0, 0, 0.5f);	//床の移動位置
	/// <summary>
	/// The single sprite drawn sliding between cells. While it is active, Update takes no new input
	/// in GAME.
	/// </summary>
	private GameObject			mMovFloor;					//移動演出用の床オブジェクト
	private Vector3				mFloorOld = new Vector3(0, 0, 0.5f);	//床の移動元位置
	private Vector3				mFloorNew = new Vector3(0, 0, 0.5f);	//床の移動先位置
	/// <summary>
	/// Time elapsed in the current slide. A value at or above the slide duration means idle, which
	/// is why ResetGame and the trace starters set it equal to the duration.
	/// </summary>
	private float				mFloorTime;					//経過時間
	//説明確認系 カメラ関連
	private Vector3				mFloorCam = new Vector3(0, 0, -10);	//床の移動時のカメラ位置(切り替え値
	private Vector3				mCameraPos = new Vector3(0, 0, -11);//カメラの移動位置
	private Vector3				mCameraOld = new Vector3(0, 0, -11);//カメラの移動元位置
	private Vector3				mCameraNew = new Vector3(0, 0, -11);//カメラの移動先位置
	private float				mCameraTime;				//経過時間
	/// <summary>
	/// mOldPosX/Y is the empty cell and mNewPosX/Y is the panel chosen to slide into it; when they
	/// are equal nothing moves. After a slide commits, the old position takes the new one.
	/// </summary>
	private int					mOldPosX;					//以前の床位置X
	private int					mOldPosY;					//以前の床位置Y
	private int					mNewPosX;					//現在の床位置X
	private int					mNewPosY;					//現在の床位置Y
	//ゲーム内情報
	private GameObject			mHand;						//外部からのデータ設定用
	/// <summary>
	/// When set, Update returns at once. That freezes phase handling, slide timing, GameTimeCount
	/// and the test triggers.
	/// </summary>
	public bool					PauseFlag;					//ポーズ中判定
	public float				GameTimeCount = 0;			//プレイ時間保存用
	/// <summary>
	/// IsTimeStar compares this in whole seconds.
	/// </summary>
	public float				GameTimeMax = 0;			//プレイ時間星の基準用 >= で判定
	public float				GameFailTime;				//この時間を超えたら失敗
	public int					GameStrokeCount = 0;		//プレイストローク数の保存用
	/// <summary>
	/// Also sets AutoCreate's default stroke count to 80% of this value.
	/// </summary>
	public int					GameStrokeMax = 0;			//プレイストローク数星の基準用 >= で判定
	public int					GameFailStroke;				//この回数を超えたら失敗
	/// <summary>
	/// Sum over all panels of colour number minus one. Each slide adds the moved panel's change,
	/// and zero is the clear condition.
	/// </summary>
	private int					mColorScoreNow;				//現在の色ポイントを記録するもの
	/// <summary>
	/// The same sum for the stage as loaded or generated. ResetGame copies it into mColorScoreNow.
	/// </summary>
	private int					mColorScoreMax;				//最大の色ポイントを記録するもの
	/// <summary>
	/// When set, AutoCreate widens the camera view by a factor of 1.4.
	/// </summary>
	public bool					DemoMode = false;
	//トレース情報
	private Vector3				mTempPos = new Vector3(0, 0, 0);
	private bool				mTest = false;
	/// <summary>
	/// Solution path replayed by moveTrace. Entry i is the cell whose panel slides into the empty
	/// cell at step i. It is filled with mStrokeVal entries by the "%%" record or by AutoCreate.
	/// </summary>
	private STROKE_INFO[]		mSysStroke = new STROKE_INFO[1001];
	/// <summary>
	/// Position of the empty cell while AutoCreate walks it.
	/// </summary>
	private int					mEditX;
	private int					mEditY;
	/// <summary>
	/// The last five empty-cell positions of the AutoCreate walk: [0] is the current cell and [1]
	/// the previous one. -100 marks slots not filled yet.
	/// </summary>
	private int[]				mOldX = new int[5];
	private int[]				mOldY = new int[5];
	/// <summary>
	/// One-shot triggers that Update clears after starting a trace.
	/// </summary>
	public  bool				TestTrace = false;
	public  bool				TestReTrace = false;
	/// <summary>
	/// Duration of each trace step; moveTrace recomputes it after each step is launched.
	/// </summary>
	private float				mWaitTime = 1f/2f;
	/// <summary>
	/// Time available for launching trace steps in the current moveTrace call.
	/// </summary>
	private float				mWaitCount = 0;
	private int					mPlayRate = 0;


	/// <summary>
	/// Returns the array itself, so later strokes show through it. Entries beyond GameStrokeCount
	/// are stale.
	/// </summary>
	public STROKE_INFO[] GetStrokeInfo(){
		return mUserStroke;
	}

	//--------------------------------
	// ゲーム開始前に呼ばれる関数
	//--------------------------------
	void Start () {

		// Looks up scene objects by fixed names. The slide sprite and the hand stay hidden until a
		// slide or a trace shows them.
		mBlockInfo = GetComponent<BlockInfo>();
		mCamera = GameObject.Find("GameCamera").GetComponent<Camera>();
		mStageRoot = GameObject.Find("GAME_Stage");

		mBlockNode = GameObject.Find("BlockNode");
		mExtenNode = GameObject.Find("ExtenNode");
		mMovFloor = GameObject.Find("mov_Floor");
		mMovFloor.SetActive(false);
		mHand = GameObject.Find ("Hand");
		mHand.SetActive (false);


	}

	//
	//--------------------------------
	//毎フレーム呼ばれる関数
	//--------------------------------
	void Update () {

		if(PauseFlag){
			return ;	//ポーズ中は動かさない場合
		}


		//モードを判別して処理を変化させる
		switch( mRnum ){
		case ERNUM.READY:		//選択待ち状態
			// Clearing this makes the first touch in GAME locate the empty cell again.
			mTouch = false;	//タッチ判定初期化
			break;
		//ゲーム中
		case ERNUM.GAME:		
			//----ゲーム処理
			//床の移動中は入力できないようにする
			if (!mMovFloor.activeSelf) {
				touchMove ();
			}
			// Runs every frame: it advances a slide in progress, or starts one when touchMove has
			// set mNewPos away from mOldPos.
			moveFloor ();
			GameTimeCount += Time.deltaTime;
			// Play time is capped at 9999 seconds.
			GameTimeCount = Math.Min (GameTimeCount, 9999);
			break;
		case ERNUM.TRACE:		//トレース移動中
			//----トレース処理
			moveTrace();
			break;
		}

		// Each flag fires its action once and clears itself. TestReTrace replays at the next
		// slower rate.
		if (TestTrace)
		{
			TestTrace = false;
			TestDemoTrace();
		}

		if (TestReTrace)
		{
			TestReTrace = false;
			StartTrace(false);
		}
	}



	//--------------------------------
	// ゲームのリセット処理
	//--------------------------------
	public void ResetGame(){
		// Setting mFloorTime equal to the duration leaves moveFloor idle. The score copy only
		// matches the stage if this call follows LoadData or AutoCreate.
		mFloorMoveTime = FloorMoveTime;
		mFloorTime = FloorMoveTime;
		mCameraTime = CameraMoveTime;

		mMovFloor.SetActive(false);
		mHand.SetActive (false);

		GameTimeCount = 0;
		GameStrokeCount = 0;

		mColorScoreNow = mColorScoreMax;

		mRnum = ERNUM.READY;
	}

	//--------------------------------
	// ゲーム進行待ち状態にする
	//--------------------------------
	public void GameStart(){
		// Only switches the phase; counters and score come from ResetGame.
		mRnum = ERNUM.GAME;
	}

	//--------------------------------
	// ゲームクリアしたら呼ぶ
	//--------------------------------
	public void GameFinish(){
		mRnum = ERNUM.OVER;
	}

	//--------------------------------
	// ステージ幅のゲッター
	//--------------------------------
	public int GetStageWidth( ){
		return mStageW;
	}

	//--------------------------------
	// ステージの高さのゲッター
	//--------------------------------
	public int GetStageHeight( ){
		return mStageH;
	}

	//--------------------------------
	// 色インデックスのゲッター
	//--------------------------------
	public int GetColorIndex( ){
		return mColIndex;
	}

	//--------------------------------
	// カメラのゲッター カメラ制御用
	//--------------------------------
	public Camera GetGameCamera(){
		return mCamera;
	}

	//--------------------------------
	// 液晶サイズにフィットする値を作る
	//--------------------------------
	public void SetStageOffsetY( float offset ){
		mOffsetY = offset;
	}

	//
	//--------------------------------
	// パネルを1枚生成する
	//--------------------------------
	GameObject create1Block( int x, int y, BlockInfo.EWALL_FLAG type ){
		// Rows are placed at -y so the grid grows downward. The name "x_y" is the key that every
		// FindChild lookup in this class relies on.
		mTempPos.x = x;
		mTempPos.y = -y;
		mTempPos.z = 0f;//見やすさ優先

		GameObject pobj = (GameObject)Instantiate( FloorPanel );
		pobj.transform.parent = mBlockNode.transform;
		pobj.transform.localPosition = mTempPos;
		pobj.name = string.Format("{0}_{1}",x,y);
		
		pobj.GetComponent<SpriteRenderer>().sprite = mBlockInfo.GetPanelSprite( type );

		pobj.GetComponent<SpriteRenderer>().color = mBlockInfo.GetPanelColor( type, mColIndex, mPanelCol);

		return pobj;
	}

	//
	//--------------------------------
	// ステージのパネルを削除する
	//--------------------------------
	void allDelete(){
		//----前のステージのオブジェクトを削除
		string strName;
		Transform child;
		// Uses the current mStageW and mStageH, which still describe the previous stage, so it
		// must run before a loader overwrites them. It removes matching names under both BlockNode
		// and ExtenNode.
		for( int ny = 0 ; ny < mStageH ; ny++ ){
			for( int x = 0 ; x < mStageW ; x++ ){
				strName = string.Format("{0}_{1}",x,ny);
				child = mBlockNode.transform.FindChild( strName );
				if(child){
					GameObject.DestroyObject(child.gameObject);
				}
				child = mExtenNode.transform.FindChild( strName );
				if(child){
					GameObject.DestroyObject(child.gameObject);
				}
			}	
		}
	}

	//
	//--------------------------------
	// ステージのパネルを色クリアする
	//--------------------------------
	public void PanelReset(){
		//----前のステージのオブジェクトを消滅状態に移動
		string strName;
		Transform obj;
		AnimatorCtrl actrl;
		// Plays "PanelOUT" on every block; mFloorInfo is left unchanged.
		for (int y = 0; y < mStageH; y++) {
			for (int x = 0; x < mStageW; x++) {
				strName = string.Format ("{0}_{1}", x, y);
				obj = mBlockNode.transform.FindChild (strName);
				actrl = obj.GetComponent<AnimatorCtrl> ();
				actrl.Play ("PanelOUT");
			}	
		}
	}

	//
	//--------------------------------
	// ファイル見てブロックを生成する
	//--------------------------------
	public int LoadData( string name,int colorIdx ){

		//----前のステージのオブジェクトを削除
		allDelete();

		//----ステージデータの読み込みと置き換えるカラー情報の初期化
		mColIndex = colorIdx;

		//----データからブロック情報の生成
		int ret = 0;
		Byte[] byteData;

		// The loader is chosen by the name. A second character of ':' (a drive-letter path) is
		// read through WWW with a busy wait on this thread until it is done; a leading '&' reads
		// from the write-data folder; anything else is a Resources asset. Each source is turned
		// into bytes by EncDecCode.ByteDecode.
		if( string.Compare(":",0,name,1,1 ) == 0 ){

			WWW data = new WWW("file:///" + name);
			while (!data.isDone)
			{
			}
			if (!string.IsNullOrEmpty(data.error))
			{
				Debug.Log(data.error);
				return -1;
			}else{
				byteData = EncDecCode.ByteDecode(data.text, data.text.Length);
			}

		}else if( string.Compare("&",0,name,0,1) == 0 ){
			// Drops the leading '&' and also the final character, so "&abcd" reads the file "abc".
			string fileData = GameCtrl.mWriteDataPath + name.Substring(1, name.Length - 2);

			string text = System.IO.File.Exists(fileData) ? System.IO.File.ReadAllText(fileData) : null;
			if (text == null)
			{
				Debug.Log (string.Format ("file {0} not found!!", name));
				return -1;
			}
			byteData = EncDecCode.ByteDecode(text, text.Length);

		}else{
			
			TextAsset data = (TextAsset)Resources.Load( name );
			if (data == null)
			{
				Debug.Log (string.Format ("file {0} not found!!", name));
				return -1;
			}
			byteData = EncDecCode.ByteDecode(data.text , data.text.Length);
		}

		//--バイナリデータをスキャンして情報を生成
		int dataMax = byteData.Length;		//読み込みするデータ数最大値 この数値になるとforが終わる

		// Records start with a two-character tag, and each branch moves idx past its own record:
		// "@V" skips 6 bytes, and "@W", "@H", "@C", "@A" carry a 2-byte value. @W and @H must come
		// before "$$", and @A before "%%", because those records are sized by them. An unknown tag
		// stops parsing with -1, but blocks built so far stay and the camera is still resized.
		for( int idx = 0 ; idx < dataMax ; ){
			//----バージョン情報取得後
			if( byteData[idx] == '@' && byteData[idx+1] == 'V'){
				//----とりあえず読み飛ばし
				idx = idx + 2 + 2 + 2;
			//----幅情報
			}else if( byteData[idx] == '@' && byteData[idx+1] == 'W'){
				Byte[] buf = new Byte[2];
				buf[0] = byteData[idx+2];
				buf[1] = byteData[idx+3];

				// BitConverter uses the platform byte order; on a little-endian device the bytes
				// 05 00 give 5.
				mStageW = BitConverter.ToUInt16(buf, 0);
				idx = idx + 2 + 2;
			//----高さ情報
			}else if( byteData[idx] == '@' && byteData[idx+1] == 'H'){
				Byte[] buf = new Byte[2];
				buf[0] = byteData[idx+2];
				buf[1] = byteData[idx+3];
				
				mStageH = BitConverter.ToUInt16(buf, 0);
				idx = idx + 2 + 2;
            //----色数
			}else if( byteData[idx] == '@' && byteData[idx+1] == 'C'){
				Byte[] buf = new Byte[2];
				buf[0] = byteData[idx+2];
				buf[1] = byteData[idx+3];
				
				mPanelCol = BitConverter.ToUInt16(buf, 0);
				idx = idx + 2 + 2;
			//----アクションタイム
			}else if( byteData[idx] == '@' && byteData[idx+1] == 'A'){ 
				Byte[] buf = new Byte[2];
				buf[0] = byteData[idx+2];
				buf[1] = byteData[idx+3];
				
				mStrokeVal = BitConverter.ToUInt16(buf, 0);
				idx = idx + 2 + 2;
			//----シード値
			}else if( byteData[idx] == '@' && byteData[idx+1] == 'S'){ 
				Byte[] buf = new Byte[2];
				buf[0] = byteData[idx+2];
				buf[1] = byteData[idx+3];
				
				idx = idx + 2 + 2;
			//----パネル情報
			}else if( byteData[idx] == '$' && byteData[idx+1] == '$' ){
				// Allocated from the width and height parsed so far.
				mFloorInfo = new BlockInfo.EWALL_FLAG[mStageW,mStageH];
				mExtenInfo = new BlockInfo.EEXTN_FLAG[mStageW,mStageH];
				
				mColorScoreMax = 0;
				{
					idx = idx + 2;
					// Animator speed grows with stage height. Type works out to x+y+1, so cells on
					// one anti-diagonal share it: (2,0) and (0,2) both get 3.
					float spd = mStageH / 3.0f;
					int type;
					for( int y = 0 ; y < mStageH ; y++ ){
						type = y + 1;
						for( int x = 0 ; x < mStageW ; x++ ){
							Byte[] buf = new Byte[2];
							buf[0] = byteData[idx+0];
							buf[1] = byteData[idx+1];
							mFloorInfo[x,y] = (BlockInfo.EWALL_FLAG)BitConverter.ToUInt16(buf,0);
							
							//ゲームクリア用の値も加算していく。
							if( ( mFloorInfo[x,y] & BlockInfo.EWALL_FLAG.PANEL ) == BlockInfo.EWALL_FLAG.PANEL ){
								// Adds the colour number minus one for each panel. Panels with
								// colours 1, 3 and 2 give 0+2+1 = 3.
								mColorScoreMax += ( ( int )mFloorInfo[x,y] & (int)BlockInfo.EWALL_FLAG.COL_MASK ) - 1;
							}else{
								// A cell without the PANEL bit becomes the starting empty cell. If
								// there are several, the last one in row-major order wins.
								mOldPosX = mNewPosX = x;
								mOldPosY = mNewPosY = y;
							}
							
							GameObject pobj = create1Block( x, y, mFloorInfo[x,y] );
							pobj.GetComponent<Animator>().speed = spd;
							pobj.GetComponent<AnimatorCtrl>().Type = type;
							pobj.GetComponent<AnimatorCtrl>().Play("IN Wait");
							
							// Each cell takes 4 bytes: 2 for the wall flags, then 2 for the
							// extension flags.
							idx = idx + 2;
							buf[0] = byteData[idx+0];
							buf[1] = byteData[idx+1];
							mExtenInfo[x,y] = (BlockInfo.EEXTN_FLAG)BitConverter.ToUInt16(buf,0);
							if( mExtenInfo[x,y] == BlockInfo.EEXTN_FLAG.START ){	//スタート地点の表示はもう使わない為通常床にする
								mExtenInfo[x,y] = BlockInfo.EEXTN_FLAG.E_FLOOR;
							}
							idx = idx + 2;
							type++;
						}
					}
				}
				//ストロークデータ読み込み
			}else if( byteData[idx] == '%' && byteData[idx+1] == '%' ){
				idx = idx + 2;
				// Reads mStrokeVal pairs, one byte for x and one for y.
				for(int i = 0 ; i < mStrokeVal ; i++ ){
					mSysStroke[i].x = (char)byteData[idx+0];
					mSysStroke[i].y = (char)byteData[idx+1];
					idx = idx + 2;
				}
			//----エラー処理
			}else{
				Debug.Log( string.Format( "データエラー発生!" ) );
				ret = -1;
				break;
			}
		}

		// The aspect has a floor of 1.71875. A 6-wide stage at that floor gets orthographicSize 6
		// × 1.71875 × 0.5 = 5.15625.
		float aspect = Mathf.Max( 1.71875f, ScreenSizeUtility.GetAspect() );
		mCamera.orthographicSize = mStageW * aspect *0.5f;

		return ret;
	}

	//--------------------------------
	// 自動ステージ生成
	//--------------------------------
	public void AutoCreate( int width, int height, int color, int seed, int stroke = 0 ){

		//----前のステージのオブジェクトを削除
		allDelete();
		
		//----パラメータ設定
		mStageW = width;
		mStageH = height;
		mPanelCol = color;
		// Truncates: a GameStrokeMax of 20 gives 16 strokes.
		mStrokeVal = (int)(GameStrokeMax * 0.8f);

		//----一応ストロークの指定があったら上書きしちゃう機能
		if( stroke != 0 ) mStrokeVal = stroke;
				
		//----ステージ情報に対応するブロック配列赤ちゃんの作成
		mFloorInfo = new BlockInfo.EWALL_FLAG[mStageW,mStageH];
		mExtenInfo = new BlockInfo.EEXTN_FLAG[mStageW,mStageH];
		
		//----ゲームクリア用の判定用の値を用意
		mColorScoreMax = 0;
			
		//----乱数を用意し利用できるように
		EncDecCode.myRand rand = new EncDecCode.myRand();
		// The same seed reproduces the same colour index, empty cell and walk.
		rand.set_seed( seed );//Seed固定

		mColIndex = rand.get_rand( 0, color );
		
		//----仮のブロック情報群を作成する
		BlockInfo.EWALL_FLAG[] wallData = new BlockInfo.EWALL_FLAG[mStageW*mStageH];

		for( int y = 0 ; y < mStageH ; y++ ){
			for( int x = 0 ; x < mStageW ; x++ ){
				int ix = y*mStageW + x;
				// Every cell starts as a PANEL with NO_1; the walk below scrambles the board from
				// this state.
				wallData[ix] = BlockInfo.EWALL_FLAG.PANEL | BlockInfo.EWALL_FLAG.NO_1;	//びっしり色付けておく
			}
		}
		
		//----空白になるマスの決定
		mEditX = rand.get_rand( 0, mStageW );
		mEditY = rand.get_rand( 0, mStageH );
		int old_ix = mEditY*mStageW + mEditX;
		wallData[old_ix] = 0;	//ゼロにしたのは空白マスを意識できるようにしたくて
		//----履歴情報の初期化
		mOldX[0] = mOldX[1] = mOldX[2] = mOldX[3] = mOldX[4] = -100;
		mOldY[0] = mOldY[1] = mOldY[2] = mOldY[3] = mOldY[4] = -100;
		//----必要ストローク数分疑似的なタップを行い情報を作る
		for( int idx = 0 ; idx < mStrokeVal ; idx++ ){
			// Entries are stored from the end backwards, so the walk's last move becomes the
			// replay's first. movePanel steps a colour back one and each replay step moves it
			// forward one, so replaying mSysStroke in order undoes the walk.
			mSysStroke[mStrokeVal - (idx+1)].x = (Char)mEditX;		//再生時の為に入力場所を記録
			mSysStroke[mStrokeVal - (idx+1)].y = (Char)mEditY;		//再生時の為に入力場所を記録
			movePanel( rand, wallData );
		}
		
		//床ブロックの生成と開始地点の取得		
		float spd = mStageH / 3.0f;
		int type;
		for( int y = 0 ; y < mStageH ; y++ ){
			type = y + 1;
			for( int x = 0 ; x < mStageW ; x++ ){
				// wallData is row-major, so cell (x,y) sits at y*mStageW + x.
				mFloorInfo[x,y] = wallData[y*mStageW + x];
				
				//ゲームクリア用の値も加算していく。
				if( ( mFloorInfo[x,y] & BlockInfo.EWALL_FLAG.PANEL ) == BlockInfo.EWALL_FLAG.PANEL ){
					mColorScoreMax += ( ( int )mFloorInfo[x,y] & (int)BlockInfo.EWALL_FLAG.COL_MASK ) - 1;
				}else{
					mOldPosX = mNewPosX = x;
					mOldPosY = mNewPosY = y;
				}
				GameObject pobj = create1Block( x, y ,mFloorInfo[x,y] );
				pobj.GetComponent<Animator>().speed = spd;
				pobj.GetComponent<AnimatorCtrl>().Type = type;
				pobj.GetComponent<AnimatorCtrl>().Play("IN Wait");

				// Generated stages carry no extension markers, so touchMove never restricts
				// direction on them.
				mExtenInfo[x,y] = BlockInfo.EEXTN_FLAG.E_FLOOR;
				type++;
			}
		}

		float aspect = Mathf.Max( 1.71875f, ScreenSizeUtility.GetAspect() );
		mCamera.orthographicSize = mStageW * aspect *0.5f;
		if( DemoMode ){
			// DemoMode zooms out so the whole generated board fits with margin.
			mCamera.orthographicSize *= 1.4f;
		}

	}


	//--------------------------------
	// ブロックを移動する関数
	//--------------------------------
	void movePanel( EncDecCode.myRand rand,  BlockInfo.EWALL_FLAG[] wallData ){
		int ax;
		int ay;
		int tx;
		int ty;
		
		// Drawn once per call. Only when r is non-zero are the last five positions forbidden as
		// targets.
		int r = rand.get_rand( 0,8 );
		while( true ){
			ax = rand.get_rand( 0, 3 ) - 1;
			ay = rand.get_rand( 0, 3 ) - 1;
			tx = mEditX + ax;
			ty = mEditY + ay;
			
			//範囲外に出ないように、斜めと停止も除外
			if(tx < 0 || ty < 0 || tx >= mStageW || ty >= mStageH || (ax != 0 && ay != 0 ) || (ax == 0 && ay == 0 )){
				continue;
			}
			

			//始点が内壁上の場合、2回前の値と異なる場合はいい
			if( (mEditX == 0 || mEditY == 0 || mEditX == mStageW - 1 || mEditY == mStageH - 1 ) &&
			    (mOldY[1] != ty || mOldX[1] != tx ) ){
				// Accepting here skips the five-cell history filter below. On border cells the
				// only move refused is a step straight back to mOldX/Y[1].
				break;
			}
			
			//リバース禁止にする場合はリバース値なので引っかける
			if( r != 0 ){
				// [0] is the current cell, which an offset of one can never hit; the other four
				// slots stop the walk from circling back over recent cells.
				if (tx == mOldX[0] && ty == mOldY[0]) continue;
				if (tx == mOldX[1] && ty == mOldY[1]) continue;
				if (tx == mOldX[2] && ty == mOldY[2]) continue;
				if (tx == mOldX[3] && ty == mOldY[3]) continue;
				if (tx == mOldX[4] && ty == mOldY[4]) continue;
			}
			
			//情報上を移動するブロックのへ値を書き換える
			break;
		}
		
		//本体の位置の情報を直す
		int	old_ix = mEditY*mStageW + mEditX;
		int	new_ix = ty*mStageW + tx;
		
		//最後がパネルブロックなので移動先のデータを色番号進める
		int col = ( (int)wallData[new_ix] & (int)BlockInfo.EWALL_FLAG.COL_MASK ) -1;	//4であれば3をとる
		// Steps the colour back one, cyclically. With mPanelCol 3, a stored 1 becomes zero-based
		// 0, then (0+2)%3 = 2, stored as 3; a forward step (3%3)+1 then gives 1 again.
		col = ( col + ( mPanelCol - 1 ) ) % mPanelCol;
		
		//ブロックの情報を移動させる
		wallData[old_ix] = BlockInfo.EWALL_FLAG.PANEL | (BlockInfo.EWALL_FLAG)( col + 1 );
		//移動先のデータには空のブロックデータを埋め込む
		wallData[new_ix] = 0;
		
		mEditX = tx;
		mEditY = ty;
		//[0]直前の値	/[1]２回前	/[2]3回前	/[3]４回前	/[4]５回前
		//履歴の処理
		mOldX[4] = mOldX[3]; mOldY[4] = mOldY[3];	//５前のデータは消える感じ
		mOldX[3] = mOldX[2]; mOldY[3] = mOldY[2];	//４回前
		mOldX[2] = mOldX[1]; mOldY[2] = mOldY[1];	//３回前
		mOldX[1] = mOldX[0]; mOldY[1] = mOldY[0];	//２回前
		mOldX[0] = mEditX; mOldY[0] = mEditY;		//１回前
	}
	
	
	//--------------------------------
	// ブロックを動かす指示関数
	//--------------------------------
	void touchMove(){
		
		//方式２用 タップした時にそこのパネルに誘導する判定を作る
		if (!TouchMng.IsTouch()) {
			// Releasing the touch makes the next touch search for the empty cell again.
			mTouch = false;
			return;
		}
		
		mTempPos.x = TouchMng.TouchPosX();
		mTempPos.y = TouchMng.TouchPosY();
		
		mTempPos = mCamera.ScreenToWorldPoint(mTempPos);
		
		// Converts the world point to cell units with rows growing downward. The int casts
		// truncate toward zero, so a first touch with tx between -1 and 0 still counts as column
		// 0.
		float tx = mTempPos.x + (mStageW * 0.5f);
		float ty = (-mTempPos.y) + (mStageH * 0.5f) - mOffsetY;
		
		int px, py;
		if( mTouch == false ){
			px = (int)tx;
			py = (int)ty;
			
			if(px < 0 || py < 0 || px >= mStageW || py >= mStageH){
				return ;
			}
			
			// If the touched cell is not empty, the 3×3 block around it, clipped to the grid, is
			// searched for the empty cell. Setting sx and sy past their ends leaves both loops.
			// Touching (3,2) with the empty cell at (2,2) grabs (2,2).
			bool chk = false;
			int yEnd = Math.Min(py+1,mStageH-1);
			int xEnd = Math.Min(px+1,mStageW-1);
			if ((mFloorInfo[px, py] & BlockInfo.EWALL_FLAG.PANEL) == 0)
			{
				chk = true;
			}else{
				for(int sy = Math.Max( py - 1, 0 ) ; sy <= yEnd ; sy++ ){
					for(int sx = Math.Max( px - 1, 0 ) ; sx <= xEnd ; sx++ ){
						if((mFloorInfo[sx,sy] & BlockInfo.EWALL_FLAG.PANEL) == 0 ){
							chk = true;
							px = sx;
							py = sy;
							sx = xEnd +1;
							sy = yEnd +1;
						}
					}
				}
			}
			
			if( !chk ) {
				return ;
			}
			
			mTouch = true;
			
			// The drag starts from the empty cell, with no target chosen yet.
			mOldPosX = mNewPosX = px;
			mOldPosY = mNewPosY = py;

			return ;
		}
		
		//開始位置が取れている状態であれば
		px = (int)tx;
		py = (int)ty;
		
		// Later positions are clamped, so dragging off the grid still aims at the edge cell.
		px = Math.Max(Math.Min(px,mStageW-1),0);
		py = Math.Max(Math.Min(py,mStageH-1),0);

		//止まっていたら何もしない
		if(mOldPosX == px && mOldPosY == py){
			return;
		}
		
		//1マス以上動かそうとしてたら無視する
		if( Math.Abs(mOldPosX - px) > 1 || Math.Abs(mOldPosY - py) > 1 ){
			return;
		}

		// The target must be a panel that is not KABE.
		if ((mFloorInfo[px, py] & BlockInfo.EWALL_FLAG.PANEL) == 0) return;
		if ((mFloorInfo[px, py] & BlockInfo.EWALL_FLAG.KABE ) != 0) return;
		
		int cx = px - mOldPosX;
		int cy = py - mOldPosY;
		
		int dx = mOldPosX;
		int dy = mOldPosY;
		
		//センタリングするためのデータの読みとり(4隅取って良いか判定後の結果反映
		BlockInfo.EEXTN_FLAG old1 = mExtenInfo[mOldPosX,mOldPosY] & BlockInfo.EEXTN_FLAG.T_MASK;
		BlockInfo.EEXTN_FLAG new1 = mExtenInfo[px,py] & BlockInfo.EEXTN_FLAG.T_MASK;
		BlockInfo.EEXTN_FLAG old2 = mExtenInfo[px,mOldPosY] & BlockInfo.EEXTN_FLAG.T_MASK;
		BlockInfo.EEXTN_FLAG new2 = mExtenInfo[mOldPosX,py] & BlockInfo.EEXTN_FLAG.T_MASK;

		bool old1_chk = false;	//以前のチェック結果を入れるもの
		bool new1_chk = false;
		bool old2_chk = false;
		bool new2_chk = false;
		if( ( mExtenInfo[mOldPosX,mOldPosY] & BlockInfo.EEXTN_FLAG.E_MASK ) == 0 )
			if( old1 == BlockInfo.EEXTN_FLAG.ONEWAY_R ||
			    old1 == BlockInfo.EEXTN_FLAG.ONEWAY_L ||
			    old1 == BlockInfo.EEXTN_FLAG.ONEWAY_U ||
			    old1 == BlockInfo.EEXTN_FLAG.ONEWAY_D ) old1_chk = true;
		if( ( mExtenInfo[px,py] & BlockInfo.EEXTN_FLAG.E_MASK ) == 0 )
			if( new1 == BlockInfo.EEXTN_FLAG.ONEWAY_R ||
			    new1 == BlockInfo.EEXTN_FLAG.ONEWAY_L ||
			    new1 == BlockInfo.EEXTN_FLAG.ONEWAY_U ||
			    new1 == BlockInfo.EEXTN_FLAG.ONEWAY_D ) new1_chk = true;
		
		if( ( mExtenInfo[px,mOldPosY] & BlockInfo.EEXTN_FLAG.E_MASK ) == 0 )
			if( old2 == BlockInfo.EEXTN_FLAG.ONEWAY_R ||
			    old2 == BlockInfo.EEXTN_FLAG.ONEWAY_L ||
			    old2 == BlockInfo.EEXTN_FLAG.ONEWAY_U ||
			    old2 == BlockInfo.EEXTN_FLAG.ONEWAY_D ) old2_chk = true;
		if( ( mExtenInfo[mOldPosX,py] & BlockInfo.EEXTN_FLAG.E_MASK ) == 0 )
			if( new2 == BlockInfo.EEXTN_FLAG.ONEWAY_R ||
			    new2 == BlockInfo.EEXTN_FLAG.ONEWAY_L ||
			    new2 == BlockInfo.EEXTN_FLAG.ONEWAY_U ||
			    new2 == BlockInfo.EEXTN_FLAG.ONEWAY_D ) new2_chk = true;
		
		//カスタムストローク用処理。指定方向以外は止める
		if( cy == 0 && cx < 0 ){
			if( old1_chk && old1 != BlockInfo.EEXTN_FLAG.ONEWAY_L ) return;
			if( new1_chk && new1 != BlockInfo.EEXTN_FLAG.ONEWAY_L ) return;
			dx = px;
			mNewPosX = dx;
			mNewPosY = dy;
			return;
		}else if( cy == 0 && cx > 0 ){
			if( old1_chk && old1 != BlockInfo.EEXTN_FLAG.ONEWAY_R ) return;
			if( new1_chk && new1 != BlockInfo.EEXTN_FLAG.ONEWAY_R ) return;
			dx = px;
			mNewPosX = dx;
			mNewPosY = dy;
			return;
		}else if( cx == 0 && cy < 0 ){
			if( old1_chk && old1 != BlockInfo.EEXTN_FLAG.ONEWAY_U ) return;
			if( new1_chk && new1 != BlockInfo.EEXTN_FLAG.ONEWAY_U ) return;
			dy = py;
			mNewPosX = dx;
			mNewPosY = dy;
			return;
		}else if( cx == 0 && cy > 0 ){
			if( old1_chk && old1 != BlockInfo.EEXTN_FLAG.ONEWAY_D ) return;
			if( new1_chk && new1 != BlockInfo.EEXTN_FLAG.ONEWAY_D ) return;
			dy = py;
			mNewPosX = dx;
			mNewPosY = dy;
			return;
		}else if( cx < 0 && cy < 0 ){
			//タッチ位置がマスのどちら寄りかで左右移動か上下移動かを決める
			if ((tx % 1) < (ty % 1))
			{//タッチした位置が左上に近い状態だった場合
				if (old1_chk == false || old1 == BlockInfo.EEXTN_FLAG.ONEWAY_L)
				{
					if (old2_chk == false || old2 == BlockInfo.EEXTN_FLAG.ONEWAY_L)
					{
						dx = px;
						mNewPosX = dx;
						mNewPosY = dy;
						return;
					}
				}
				// The fallback resets the column to the empty cell's and tries the vertical
				// neighbour, checking old1 and new2. If both tries fail, mNewPos is left
				// unchanged.
				dx = mOldPosX;
				if (old1_chk == false || old1 == BlockInfo.EEXTN_FLAG.ONEWAY_U)
				{
					if (new2_chk == false || new2 == BlockInfo.EEXTN_FLAG.ONEWAY_U)
					{
						dy = py;
						mNewPosX = dx;
						mNewPosY = dy;
						return;
					}
				}
			}
			else
			{//タッチした位置が右下付近の場合
				if (old1_chk == false || old1 == BlockInfo.EEXTN_FLAG.ONEWAY_U)
				{
					if (new2_chk == false || new2 == BlockInfo.EEXTN_FLAG.ONEWAY_U)
					{
						dy = py;
						mNewPosX = dx;
						mNewPosY = dy;
						return;
					}
				}
				dy = mOldPosY;
				if (old1_chk == false || old1 == BlockInfo.EEXTN_FLAG.ONEWAY_L)
				{
					if (old2_chk == false || old2 == BlockInfo.EEXTN_FLAG.ONEWAY_L)
					{
						dx = px; 
						mNewPosX = dx;
						mNewPosY = dy;
						return; 
					}
				}
			}
		}else if( cx < 0 && cy > 0 ){
			// Down-left version: the distance to the bottom edge, 1 minus the fraction of ty,
			// takes the place of the fraction of ty.
			if ((tx % 1) < ((1f - (ty % 1f))))
			{//タッチした位置が左下に近い状態だった場合
				if (old1_chk == false || old1 == BlockInfo.EEXTN_FLAG.ONEWAY_L )
				{
					if (old2_chk == false || old2 == BlockInfo.EEXTN_FLAG.ONEWAY_L)
					{
						dx = px;
						mNewPosX = dx;
						mNewPosY = dy;
						return;
					}
				}
				dx = mOldPosX;
				if (old1_chk == false || old1 == BlockInfo.EEXTN_FLAG.ONEWAY_D)
				{
					if (new2_chk == false || new2 == BlockInfo.EEXTN_FLAG.ONEWAY_D)
					{
						dy = py;
						mNewPosX = dx;
						mNewPosY = dy;
						return;
					}
				}
			}
			else
			{//タッチした位置が右上付近の場合
				if (old1_chk == false || old1 == BlockInfo.EEXTN_FLAG.ONEWAY_D)
				{
					if (new2_chk == false || new2 == BlockInfo.EEXTN_FLAG.ONEWAY_D)
					{
						dy = py;
						mNewPosX = dx;
						mNewPosY = dy;
						return;
					}
				}
				dy = mOldPosY;
				if (old1_chk == false || old1 == BlockInfo.EEXTN_FLAG.ONEWAY_L)
				{
					if (old2_chk == false || old2 == BlockInfo.EEXTN_FLAG.ONEWAY_L )
					{
						dx = px;
						mNewPosX = dx;
						mNewPosY = dy;
						return;
					}
				}
			}
		}else if( cx > 0 && cy < 0 ){

			// Up-right version: the distance to the right edge, 1 minus the fraction of tx, is
			// compared against the fraction of ty.
			if (1f - ((tx % 1)) < (ty % 1))
			{//タッチした位置が左下付近の場合
				if (old1_chk == false || old1 == BlockInfo.EEXTN_FLAG.ONEWAY_R )
				{
					if (old2_chk == false || old2 == BlockInfo.EEXTN_FLAG.ONEWAY_R)
					{
						dx = px;
						mNewPosX = dx;
						mNewPosY = dy;
						return;
					}
				}
				dx = mOldPosX;
				if (old1_chk == false || old1 == BlockInfo.EEXTN_FLAG.ONEWAY_U)
				{
					if (new2_chk == false || new2 == BlockInfo.EEXTN_FLAG.ONEWAY_U)
					{
						dy = py;
						mNewPosX = dx;
						mNewPosY = dy;
						return;
					}
				}
			}
			else
			{//タッチした位置が左下付近の場合
				if (old1_chk == false || old1 == BlockInfo.EEXTN_FLAG.ONEWAY_U)
				{
					if (new2_chk == false || new2 == BlockInfo.EEXTN_FLAG.ONEWAY_U)
					{
						dy = py;
						mNewPosX = dx;
						mNewPosY = dy;
						return;
					}
				}
				dy = mOldPosY;
				if (old1_chk == false || old1 == BlockInfo.EEXTN_FLAG.ONEWAY_R)
				{
					if (old2_chk == false || old2 == BlockInfo.EEXTN_FLAG.ONEWAY_R)
					{
						dx = px;
						mNewPosX = dx;
						mNewPosY = dy;
						return;
					}
				}
			}

		}else if( cx > 0 && cy > 0 ){
			// Down-right version: both distances are measured from the right and bottom edges.
			if (1f - ((tx % 1)) < (1f - (ty % 1)))
			{//タッチした位置が右上付近の場合
				if (old1_chk == false || old1 == BlockInfo.EEXTN_FLAG.ONEWAY_R )
				{
					if (old2_chk == false || old2 == BlockInfo.EEXTN_FLAG.ONEWAY_R )
					{
						dx = px;
						mNewPosX = dx;
						mNewPosY = dy;
						return;
					}
				}
				dx = mOldPosX;
				if (old1_chk == false || old1 == BlockInfo.EEXTN_FLAG.ONEWAY_D)
				{
					if (new2_chk == false || new2 == BlockInfo.EEXTN_FLAG.ONEWAY_D)
					{
						dy = py;
						mNewPosX = dx;
						mNewPosY = dy;
						return;
					}
				}
			}
			else
			{//タッチした位置が右下付近の場合
				if (old1_chk == false || old1 == BlockInfo.EEXTN_FLAG.ONEWAY_D)
				{
					if (new2_chk == false || new2 == BlockInfo.EEXTN_FLAG.ONEWAY_D)
					{
						dy = py;
						mNewPosX = dx;
						mNewPosY = dy;
						return;
					}
				}
				dy = mOldPosY;
				if (old1_chk == false || old1 == BlockInfo.EEXTN_FLAG.ONEWAY_R)
				{
					if (old2_chk == false || old2 == BlockInfo.EEXTN_FLAG.ONEWAY_R )
					{
						dx = px;
						mNewPosX = dx;
						mNewPosY = dy;
						return;
					}
				}
			}
		}
	}

	//--------------------------------
	//ブロック移動演出を行う前用
	//--------------------------------
	void moveFloor( ){
		string strName;
		GameObject bobj;

		if( mFloorTime < mFloorMoveTime ){
			//移動する
			mFloorTime += Time.deltaTime;
			mFloorTime = Mathf.Min( mFloorTime, mFloorMoveTime );

			// per runs from 0 to 1 while the sprite moves from the panel's cell to the empty cell.
			float per = mFloorTime / mFloorMoveTime;

			mFloorPos.x = ScreenSizeUtility.LerpDecel( mFloorOld.x, mFloorNew.x, per);
			mFloorPos.y = ScreenSizeUtility.LerpDecel( mFloorOld.y, mFloorNew.y, per);

			mMovFloor.transform.localPosition = mFloorPos;
	
			//----色情報を計算する
			//新たに「新しい色」を計算しないといけない
			int col = ((int)mFloorInfo[mNewPosX,mNewPosY] & (int)BlockInfo.EWALL_FLAG.COL_MASK);
			int col2 = (col % mPanelCol) + 1;
			Color col3 = mBlockInfo.GetPanelColor(BlockInfo.EWALL_FLAG.PANEL | (BlockInfo.EWALL_FLAG)col2, mColIndex, mPanelCol );
	
			//旧情報はPanelMask付いているからそのままでいい
			Color col1 = mBlockInfo.GetPanelColor( mFloorInfo[mNewPosX,mNewPosY], mColIndex, mPanelCol );
	
			//半々のところをだして
			//色情報の設定
			Color cola = Color.Lerp(col1,col3,per);
			mMovFloor.GetComponent<SpriteRenderer>().color = cola;

			//移動完了した場合、ブロック情報の更新を行う
			if(mFloorTime != mFloorMoveTime){
				return;	//移動演出終了まで待つ
			}

			//これ以下は移動演出完了後に入る
			mFloorTime = mFloorMoveTime = FloorMoveTime;
			
			//以前の位置を更新する パネルマークを外し色マークをつける
			mFloorInfo[mOldPosX,mOldPosY] = BlockInfo.EWALL_FLAG.PANEL | (BlockInfo.EWALL_FLAG)col2;

			mFloorInfo[mNewPosX,mNewPosY] = 0;	//パネル移動なので移動元は何もなくなる
		
			// For col 3 to col2 1, the score changes by −2 + 0 = −2.
			mColorScoreNow = mColorScoreNow - (col - 1) + (col2 - 1);
			if( mColorScoreNow == 0 ) {
				mRnum = ERNUM.OVER;
			}
		
			strName = string.Format("{0}_{1}", mOldPosX,mOldPosY);
			bobj = mBlockNode.transform.FindChild( strName ).gameObject;
			bobj.GetComponent<SpriteRenderer>().color = col3;

			// The empty cell moves to where the panel was.
			mOldPosX = mNewPosX;
			mOldPosY = mNewPosY;

			mMovFloor.SetActive(false);
		}

		if( mOldPosX == mNewPosX && mOldPosY == mNewPosY ){	//同じ位置を押しても処理がここで終わる
			return;
		}
		if( ( mFloorInfo[mNewPosX,mNewPosY] & BlockInfo.EWALL_FLAG.KABE ) != 0 ){	//a wall never moves (the diagonal choice can pick one)
			mNewPosX = mOldPosX;
			mNewPosY = mOldPosY;
			return;
		}
		// Beyond 999 strokes, further slides are refused rather than recorded.
		if( GameStrokeCount >= 999 ){
			return;
		}

		//記録処理
		mUserStroke[GameStrokeCount].x = (Char)mOldPosX;
		mUserStroke[GameStrokeCount].y = (Char)mOldPosY;
		GameStrokeCount ++;
		GameStrokeCount = Math.Min(GameStrokeCount, 9999);	//表示は9999まで
		mUserStroke[GameStrokeCount].x = (Char)mNewPosX;
		mUserStroke[GameStrokeCount].y = (Char)mNewPosY;

		GameCtrl.PlaySE( SEData.EID.SE_FLOOR_MOVE );

		//更新前にチェックされたターゲットの位置
		mFloorNew.x = mOldPosX;
		mFloorNew.y = -mOldPosY;
		mFloorOld.x = mNewPosX;
		mFloorOld.y = -mNewPosY;
	
		mFloorPos.x = mFloorOld.x;
		mFloorPos.y = mFloorOld.y;

		mFloorCam.x = mFloorOld.x;
		mFloorCam.y = mFloorOld.y;

		mMovFloor.SetActive( true );
		mMovFloor.transform.localPosition = mFloorPos;

		//旧情報はPanelMask付いているからそのままでいい
		Color colStart = mBlockInfo.GetPanelColor( mFloorInfo[mNewPosX,mNewPosY], mColIndex, mPanelCol );

		mMovFloor.GetComponent<SpriteRenderer>().color = colStart;
	
		//開始時間初期化
		mFloorTime = 0;
		mCameraTime = CameraMoveTime;

		//色を移動先の色にする
		strName = string.Format("{0}_{1}", mNewPosX,mNewPosY);
		bobj = mBlockNode.transform.FindChild( strName ).gameObject;
		// The vacated block shows the NONE colour while the sprite carries the panel.
		bobj.GetComponent<SpriteRenderer>().color = mBlockInfo.GetPanelColor( BlockInfo.EWALL_FLAG.NONE, 0, 6 );
	}

	//--------------------------------
	// フロア移動を戻す操作の場合
	//--------------------------------
	public void BackOneStroke( )
	{
		if (GameStrokeCount == 0)
		{
			return;
		}

		GameStrokeCount--;

		// The cell the empty cell left at the last stroke now holds that panel, which slides back
		// into mOldPos. moveFloor's completion then commits it and makes mOldPos equal mNewPos.
		// Nothing here checks for walls or a slide already in progress.
		mNewPosX = mUserStroke[GameStrokeCount].x;
		mNewPosY = mUserStroke[GameStrokeCount].y;

		mFloorNew.x = mOldPosX;
		mFloorNew.y = -mOldPosY;
		mFloorOld.x = mNewPosX;
		mFloorOld.y = -mNewPosY;

		mFloorPos.x = mFloorOld.x;
		mFloorPos.y = mFloorOld.y;

		mFloorCam.x = mFloorOld.x;
		mFloorCam.y = mFloorOld.y;

		mMovFloor.SetActive(true);
		mMovFloor.transform.localPosition = mFloorPos;
		//step the colour back two, so the slide's step forward leaves it one back
		int col = ((int)mFloorInfo[mNewPosX, mNewPosY] & (int)BlockInfo.EWALL_FLAG.COL_MASK);
		// With mPanelCol 3 and col 2: (2+3−3)%3+1 = 3, and the forward step then gives 1, one back
		// from 2.
		int back = (col + mPanelCol - 3) % mPanelCol + 1;
		// Brings the score to match the pre-stepped colour, so the completion's −(back−1)+(col2−1)
		// leaves a net change of one colour back.
		mColorScoreNow += back - col;
		mFloorInfo[mNewPosX, mNewPosY] = BlockInfo.EWALL_FLAG.PANEL | (BlockInfo.EWALL_FLAG)back;
		mMovFloor.GetComponent<SpriteRenderer>().color = mBlockInfo.GetPanelColor(mFloorInfo[mNewPosX, mNewPosY], mColIndex, mPanelCol);

		//開始時間初期化
		mFloorTime = 0;
		mCameraTime = CameraMoveTime;

		//色を移動先の色にする
		string strName;
		strName = string.Format("{0}_{1}", mNewPosX, mNewPosY);
		GameObject bobj;
		bobj = mBlockNode.transform.FindChild(strName).gameObject;
		bobj.GetComponent<SpriteRenderer>().color = mBlockInfo.GetPanelColor(BlockInfo.EWALL_FLAG.NONE, 0, 6);

	}




	public bool IsGameClear(){
		// Zero means every panel's colour offset has been removed.
		if(mColorScoreNow == 0) return true;
		return false;
	}

	//ゲームストローク数が基準以下なら成功判定しちゃう用
	public bool IsStrokeStar(){
		if(GameStrokeCount <= GameStrokeMax){
			return true;
		}
		return false;
	}

	//ゲーム時間が基準以下なら成功判定しちゃう用
	public bool IsTimeStar(){
		// Compares whole seconds: 30.9 against 30 passes.
		if((int)GameTimeCount <= (int)GameTimeMax){
			return true;
		}
		return false;
	}
	
	//--------------------------------
	// カメラ移動の処理
	//--------------------------------
	void moveNormalCamera( ){
	}
	
	//--------------------------------
	// ブロック移動演出の処理
	//--------------------------------
	void moveTrace( ){
		int nowX;
		int nowY;
		string strName;
		GameObject bobj;
		
		// Same slide animation as moveFloor but timed by mWaitTime, and without score changes or
		// stroke recording.
		if( mFloorTime < mWaitTime ){
			mFloorTime += Time.deltaTime;
			mFloorTime = Mathf.Min( mFloorTime, mWaitTime );
			
			float per = mFloorTime / mWaitTime;
			
			mFloorPos.x = ScreenSizeUtility.LerpDecel( mFloorOld.x, mFloorNew.x, per);
			mFloorPos.y = ScreenSizeUtility.LerpDecel( mFloorOld.y, mFloorNew.y, per);
			
			mMovFloor.transform.localPosition = mFloorPos;
			
			//----色情報を計算する
			//新たに「新しい色」を計算しないといけない
			int col = ((int)mFloorInfo[mNewPosX,mNewPosY] & (int)BlockInfo.EWALL_FLAG.COL_MASK);
			int col2 = (col % mPanelCol) + 1;
			Color col3 = mBlockInfo.GetPanelColor( BlockInfo.EWALL_FLAG.PANEL | (BlockInfo.EWALL_FLAG)col2, mColIndex, mPanelCol );
			
			//旧情報はPanelMask付いているからそのままでいい
			Color col1 = mBlockInfo.GetPanelColor( mFloorInfo[mNewPosX,mNewPosY], mColIndex, mPanelCol );
			
			//半々のところをだして
			//色情報の設定
			Color cola = Color.Lerp(col1,col3,per);
			mMovFloor.GetComponent<SpriteRenderer>().color = cola;


			// The hand travels the other way, from the empty cell toward the panel's cell, offset
			// by half a cell.
			float resX = ScreenSizeUtility.Lerp( mFloorNew.x, mFloorOld.x, per );
			float resY = ScreenSizeUtility.Lerp( mFloorNew.y, mFloorOld.y, per );

			mHand.transform.localPosition = new Vector3( resX + 0.5f, resY - 0.5f, mHand.transform.localPosition.z );
			//移動完了した場合、ブロック情報の更新を行う
			if(mFloorTime != mWaitTime){
				return;	//移動演出終了まで待つ
			}
			
			//これ以下は移動演出完了後に入る
			mFloorTime = mWaitTime;
			
			//以前の位置を更新する パネルマークを外し色マークをつける
			mFloorInfo[mOldPosX,mOldPosY] = BlockInfo.EWALL_FLAG.PANEL | (BlockInfo.EWALL_FLAG)col2;
			
			mFloorInfo[mNewPosX,mNewPosY] = 0;	//パネル移動なので移動元は何もなくなる
			
			//色を移動先の色にする

			strName = string.Format("{0}_{1}", mOldPosX,mOldPosY);
			bobj = mBlockNode.transform.FindChild( strName ).gameObject;
			bobj.GetComponent<SpriteRenderer>().color = col3;

			mMovFloor.SetActive(false);

			mOldPosX = mNewPosX;
			mOldPosY = mNewPosY;

		}

		//自動移動部分
		mWaitCount = Mathf.Max( Time.deltaTime, mWaitTime );
		int oldCnt = GameStrokeCount;
		while(GameStrokeCount < mStrokeVal ){
			if( mWaitCount < mWaitTime) break;
			
			// When a second step launches in the same call, the previous one is committed at once,
			// with no animation.
			if( oldCnt != GameStrokeCount ){

				//色を移動先の色にする
				nowX = mOldPosX;
				nowY = mOldPosY;
				int col = ((int)mFloorInfo[mNewPosX,mNewPosY] & (int)BlockInfo.EWALL_FLAG.COL_MASK);
				int col2 = (col % mPanelCol) + 1;
				Color col3 = mBlockInfo.GetPanelColor( BlockInfo.EWALL_FLAG.PANEL | (BlockInfo.EWALL_FLAG)col2, mColIndex, mPanelCol );
				
				mFloorInfo[mOldPosX,mOldPosY] = BlockInfo.EWALL_FLAG.PANEL | (BlockInfo.EWALL_FLAG)col2;
				
				mFloorInfo[mNewPosX,mNewPosY] = 0;	//パネル移動なので移動元は何もなくなる
				strName = string.Format("{0}_{1}", nowX, nowY);
				bobj = mBlockNode.transform.FindChild( strName ).gameObject;
				bobj.GetComponent<SpriteRenderer>().color = col3;

				//次の移動元は現在地から
				mOldPosX = mNewPosX;
				mOldPosY = mNewPosY;
			}
			
			mWaitCount -= mWaitTime; //次のフレームまでに持ち越しそうな分を見越して数値だけ抜いておく
			
			//開始時間初期化
			mFloorTime = 0;
			
			// The next panel comes from mSysStroke, as an absolute cell. The replay therefore
			// needs the board and mOldPos still at the stage's initial layout.
			mNewPosX = mSysStroke[GameStrokeCount].x;
			mNewPosY = mSysStroke[GameStrokeCount].y;
			
			//更新前にチェックされたターゲットの位置
			mFloorNew.x = mOldPosX;
			mFloorNew.y = -mOldPosY;
			mFloorOld.x = mNewPosX;
			mFloorOld.y = -mNewPosY;
			
			mFloorPos.x = mFloorOld.x;
			mFloorPos.y = mFloorOld.y;
			
			mFloorCam.x = mFloorOld.x;
			mFloorCam.y = mFloorOld.y;
			
			mMovFloor.SetActive( true );
			mMovFloor.transform.localPosition = mFloorPos;
			
			//旧情報はPanelMask付いているからそのままでいい
			Color col1 = mBlockInfo.GetPanelColor( mFloorInfo[mNewPosX,mNewPosY], mColIndex, mPanelCol );
			mMovFloor.GetComponent<SpriteRenderer>().color = col1;

			mHand.transform.localPosition = new Vector3( mFloorNew.x + 0.5f, mFloorNew.y - 0.5f, mHand.transform.localPosition.z );
			
			//色を移動先の色にする
			strName = string.Format("{0}_{1}", mNewPosX, mNewPosY);
			bobj = mBlockNode.transform.FindChild( strName ).gameObject;
			bobj.GetComponent<SpriteRenderer>().color = mBlockInfo.GetPanelColor( BlockInfo.EWALL_FLAG.NONE, 0, 6 );
			
			GameStrokeCount++;
		}
		
		
		// Reported time is 5.6/60 s per stroke, so 30 strokes give 2.8 s.
		GameTimeCount = GameStrokeCount * 5.6f * (1f/60f);//秒数換算のストローク数

		if (oldCnt != GameStrokeCount)
		{
			// The number of eased steps is a multiple of 4, capped at 10. With mStrokeVal 40: half
			// 20, 4 × (27/8) = 12, capped to 10.
			int half = mStrokeVal / 2;
			int wait = 4 * ((half + 7) / 8);//リズム8分音符で数えたい
			wait = Math.Min(wait, 10);

			if (half > GameStrokeCount)
			{
				if (GameStrokeCount <= wait)
				{
					// The first steps start slow and speed up. At stroke 5 of 10 at rate 0: 1 −
					// sin 45° ≈ 0.293, giving 0.0335 + 0.0667 × 0.293 ≈ 0.053 s, against a steady
					// (1/15)/2 ≈ 0.033 s.
					float per = 1f - Mathf.Sin(((float)GameStrokeCount / (float)wait) * (90f * Mathf.Deg2Rad));
					mWaitTime = add_tbl[mPlayRate] + FloorMoveTime * per;
				}else{
					mWaitTime = FloorMoveTime / bai_tbl[mPlayRate];
				}
			}else{
				// The second half mirrors this using the strokes left, so the replay slows down
				// toward the end.
				int count = mStrokeVal - GameStrokeCount;
				if (count <= wait)
				{
					float per = 1f - Mathf.Sin(((float)count / (float)wait) * (90f * Mathf.Deg2Rad));
					mWaitTime = add_tbl[mPlayRate] + FloorMoveTime * per;
				}else{
					mWaitTime = FloorMoveTime / bai_tbl[mPlayRate];
				}
			}
		}

		// Ends only after the last step's animation completes.
		if(GameStrokeCount == mStrokeVal && mFloorTime >= mWaitTime){
			mRnum = ERNUM.TRACE_WAIT;
			return;//ゴール床の部分にタッチを入れないように修正
		}
	}

	/// <summary>
	/// Setting mFloorTime equal to mWaitTime makes the next moveTrace skip the animation and launch
	/// the first step. init false moves to the next slower rate, capped at 4.
	/// </summary>
	public void StartTrace( bool init = true ){
		GameStrokeCount = 0;//ストローク数を戻す
		mWaitCount = 0.067f;
		mWaitTime = 0.067f;
		mFloorTime = mWaitTime;//開始時間
		mPlayRate = init ? 0 : Math.Min(mPlayRate + 1,4);

		mHand.SetActive (true);
		// Scales the hand by the ratio of the two cameras: a main size of 5 and a game size of 10
		// give 3.
		float rate = 1.5f/Camera.main.orthographicSize*mCamera.orthographicSize;
		mHand.transform.localScale = new Vector3 ( rate,rate,1f );
		mHand.transform.localPosition = new Vector3( mOldPosX + 0.5f, -mOldPosY - 0.5f, mHand.transform.localPosition.z );

		mRnum = ERNUM.TRACE;//一旦モードを作る
	}

	/// <summary>
	/// Replays again at the current mPlayRate.
	/// </summary>
	public void ReTrace( ){
		GameStrokeCount = 0;//ストローク数を戻す
		mWaitCount = 0.067f;
		mWaitTime = 0.067f;
		mFloorTime = mWaitTime;//開始時間

		mHand.SetActive (true);
		float rate = 1.5f/Camera.main.orthographicSize*mCamera.orthographicSize;
		mHand.transform.localScale = new Vector3 ( rate,rate,1f );
		mHand.transform.localPosition = new Vector3( mOldPosX + 0.5f, -mOldPosY - 0.5f, mHand.transform.localPosition.z );
		
		mRnum = ERNUM.TRACE;//一旦モードを作る
	}

	/// <summary>
	/// Replays at rate 4, the slowest rate StartTrace reaches.
	/// </summary>
	public void TestDemoTrace(){
		GameStrokeCount = 0;//ストローク数を戻す
		mWaitCount = 0.067f;
		mWaitTime = 0.067f;
		mFloorTime = mWaitTime;//開始時間
		mPlayRate = 4;

		mHand.SetActive (true);
		float rate = 1.5f/Camera.main.orthographicSize*mCamera.orthographicSize;
		mHand.transform.localScale = new Vector3 ( rate,rate,1f );
		mHand.transform.localPosition = new Vector3( mOldPosX + 0.5f, -mOldPosY - 0.5f, mHand.transform.localPosition.z );
		
		mRnum = ERNUM.TRACE;//一旦モードを作る
	}

	public void DemoTrace( bool init = true ){
		GameStrokeCount = 0;//ストローク数を戻す
		mWaitCount = 0.067f;
		mWaitTime = 0.067f;
		mFloorTime = mWaitTime;//開始時間
		// Starts at rate 5 and steps faster on each repeat: 5, 4, 3, 3.
		mPlayRate = init ? 5: Math.Max(mPlayRate - 1,3);
		
		mHand.SetActive (true);
		float rate = 1.5f/Camera.main.orthographicSize*mCamera.orthographicSize;
		mHand.transform.localScale = new Vector3 ( rate,rate,1f );
		mHand.transform.localPosition = new Vector3( mOldPosX + 0.5f, -mOldPosY - 0.5f, mHand.transform.localPosition.z );
		
		mRnum = ERNUM.TRACE;//一旦モードを作る
	}

	/// <summary>
	/// next peeks at the following rate. The cap at 4 means rate 5 reports bai_tbl[4].
	/// </summary>
	public float GetTraceRate(bool next = false){
		int now = mPlayRate + (next ? 1: 0);
		now = Math.Min(now,4);//まかり間違って10とか行かれたら困る
		return bai_tbl[now];
	}

	public bool IsTraceRateMin(){
		// Only rate 4 counts, so DemoTrace's rate 5 returns false.
		if( mPlayRate == 4 )return true;
		return false;
	}

	public bool IsTraceMove(){
		// TRACE_WAIT counts as not moving.
		return mRnum == ERNUM.TRACE ? true : false;
	}
}
