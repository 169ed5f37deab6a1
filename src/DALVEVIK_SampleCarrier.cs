/*
 * Turns each requested sample loader operation into a named command list and passes it to the
 * command sender. Each public operation builds a new CTG_CommandList and names it after the
 * matching EnumSampleCarrierOperate member. It assigns the cytometer's current status to the list,
 * lets a protected virtual AddCommandList_ hook append model-specific commands, and sends the
 * list. Most operations call the virtual Status method first, so an override runs before every
 * such list is built; a fixed set, mostly reads and queries, skips that step. Cytometer and
 * CommandSend are shared by every operation and have to be set before any of them is called.
 */
using CMN_Command;
using CMN_Patterns;
using BelriZa.Command;
using CTG_Cytometer_RDC.HardWare;
using log4net;
using System.Reflection;

namespace BelriZa
{
  /// <summary>
  /// Subclasses supply behaviour by overriding the empty hooks, Status, LoaderVersion and the
  /// virtual properties. Unless a hook is overridden, the base sends a list that carries only its
  /// name and status.
  /// </summary>
  internal class CTG_SampleCarrier : ISampleCarrierOperate
  {
    /// <summary>
    /// Holds 20000 milliseconds, which is 20 seconds. The field is protected, so subclasses can
    /// read or change it per instance.
    /// </summary>
    protected int m_MaxExecuteMilliSeconds = 20000;
    /// <summary>
    /// Created once with each instance. SampleCarrierSetting exposes it without a setter, so only
    /// this class and its subclasses can reassign the field.
    /// </summary>
    protected CTG_SampleCarrierSetting m_SampleCarrierSetting = new CTG_SampleCarrierSetting();

    /// <summary>
    /// Supplies CytometerStatus for every list. If it is null, every operation throws
    /// NullReferenceException while the list is being built, before anything is sent.
    /// </summary>
    public ICytometer Cytometer { get; set; }

    /// <summary>
    /// Every operation ends by handing its list to SendCommand. If this is null, the call throws
    /// only after Status has run and the list has been fully built.
    /// </summary>
    public ICommandSend CommandSend { get; set; }

    public CTG_SampleCarrierSetting SampleCarrierSetting => this.m_SampleCarrierSetting;

    /// <summary>
    /// Base default is always EJECT; only an override reports another gate state.
    /// </summary>
    public virtual EnumGateStatus GateStatus => EnumGateStatus.EJECT;

    /// <summary>
    /// Base default is always false.
    /// </summary>
    public virtual bool IsTubeSeizedUp => false;

    public virtual void LoaderVersion()
    {
    }

    /// <summary>
    /// Shows the pattern every operation follows: run Status, build and name a fresh list, assign
    /// the status, let the hook append commands, then send. Step reaches the hook unchanged and is
    /// not range-checked here. Each call sends its own list, so two MoveX calls produce two
    /// separate sends.
    /// </summary>
    public int MoveX(int step)
    {
      // Runs before the list exists, so anything an override does happens before the status is
      // read for this list. Its return value is ignored.
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      // The name comes from the enum member name; for example, this line sets
      // "SampleCarrierOperate_MoveX".
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_MoveX.ToString();
      // Read from the cytometer at build time, after Status has run and before the hook adds
      // commands.
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      // This is where the concrete model appends the actual commands. The base hook adds nothing.
      this.AddCommandList_MoveX(dalvevikCommandList, step);
      this.CommandSend.SendCommand(dalvevikCommandList);
      // Always 0, whatever the hook or the send did, so the return value carries no outcome.
      return 0;
    }

    public int MoveY(int step)
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_MoveY.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_MoveY(dalvevikCommandList, step);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    public int MoveZ(int step)
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_MoveZ.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_MoveZ(dalvevikCommandList, step);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// Uses a different list name and hook from MoveX, even though both take a single step value. A
    /// subclass can therefore treat the two differently.
    /// </summary>
    public int MoveXTo(int step)
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_MoveXTo.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_MoveXTo(dalvevikCommandList, step);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    public int MoveYTo(int step)
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_MoveYTo.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_MoveYTo(dalvevikCommandList, step);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    public int MoveZTo(int step)
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_MoveZTo.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_MoveZTo(dalvevikCommandList, step);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// All three coordinates go to one hook in one list, so they are sent together in a single send
    /// rather than as three per-axis lists.
    /// </summary>
    public int MoveTo(int x, int y, int z)
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_MoveTo.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_MoveTo(dalvevikCommandList, x, y, z);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// Row and column are passed through unchanged. The hole-number operations further down convert
    /// to zero-based first; this one does not.
    /// </summary>
    public int MoveToPosition(int row, int column)
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_MoveToPosition.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_MoveToPosition(dalvevikCommandList, row, column);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// The same ResetAll hook is also reached through GetResetAllCommands, which adds the reset
    /// commands to a caller's list without naming or sending it.
    /// </summary>
    public int ResetAll()
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_ResetAll.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_ResetAll(dalvevikCommandList);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    public int ResetX()
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_ResetX.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_ResetX(dalvevikCommandList);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    public int ResetY()
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_ResetY.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_ResetY(dalvevikCommandList);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    public int ResetZ()
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_ResetZ.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_ResetZ(dalvevikCommandList);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// Like the other operations, Eject sends its list and returns 0. It does not change
    /// GateStatus, which in the base always reports EJECT.
    /// </summary>
    public int Eject()
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Eject.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_Eject(dalvevikCommandList);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    public int Load()
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Load.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_Load(dalvevikCommandList);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// Intensity defaults to 4 when omitted; for example, Mix(3000) reaches the hook with
    /// mixMilliSeconds 3000 and intensity 4. Neither value is validated here, so zero or negative
    /// durations pass straight through.
    /// </summary>
    public int Mix(int mixMilliSeconds, int intensity = 4)
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Mix.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_Mix(dalvevikCommandList, mixMilliSeconds, intensity);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    public int Boost()
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Boost.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_Boost(dalvevikCommandList);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// Switching on and switching off share one list name. The flag reaches only the hook, so the
    /// name alone does not say which way the pump was switched.
    /// </summary>
    public int OperateWastePump(bool isTurnOn)
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_OperateWastePump.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_OperateWastePump(dalvevikCommandList, isTurnOn);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// The mix flag goes only to the hook, and the list name is the same whether it is true or
    /// false.
    /// </summary>
    public int MoveZToSamplePosition(bool mix)
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_MoveZToSamplePosition.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_MoveZToSamplePosition(dalvevikCommandList, mix);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    public int MoveZToMixPosition()
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_MoveZToMixPosition.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_MoveZToMixPosition(dalvevikCommandList);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// The duration goes to the hook unchanged; this method adds no timeout or waiting of its own.
    /// </summary>
    public int Clean(int cleanMilliSeconds)
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Clean.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_Clean(dalvevikCommandList, cleanMilliSeconds);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// Sent as its own list, separate from ResetLifter and Clean_AfterResetLifter. This class does
    /// not order these calls, so any sequence between them is up to the caller.
    /// </summary>
    public int Clean_BeforeResetLifter()
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Clean_BeforeResetLifter.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_Clean_BeforeResetLifter(dalvevikCommandList);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    public int Clean_AfterResetLifter(int cleanMilliSeconds)
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Clean_AfterResetLifter.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_Clean_AfterResetLifter(dalvevikCommandList, cleanMilliSeconds);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// The flag only chooses the list name, and both names are filled by the same
    /// AddCommandList_ResetLifter hook. The hook gets no flag parameter, so the list name is the
    /// only place the choice is recorded.
    /// </summary>
    public int ResetLifter(bool ignoreSeizedStatus = false)
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      // For example, true gives "SampleCarrierOperate_ResetLifterIgnoreSeizedStatus" and false
      // gives "SampleCarrierOperate_ResetLifter".
      dalvevikCommandList.CmdListName = ignoreSeizedStatus ? EnumSampleCarrierOperate.SampleCarrierOperate_ResetLifterIgnoreSeizedStatus.ToString() : EnumSampleCarrierOperate.SampleCarrierOperate_ResetLifter.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_ResetLifter(dalvevikCommandList);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// The four values reach the hook in the same order and are not checked or converted here.
    /// </summary>
    public int RestoreSwabForCarousel(
      int mixIntensity,
      int mixDuration,
      int leftMove,
      int rightMove)
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_RestoreSwabForCarousel.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_RestoreSwabForCarousel(dalvevikCommandList, mixIntensity, mixDuration, leftMove, rightMove);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    public int ReadSwabPhotoStatus()
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_ReadSwabPhotoStatus.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_ReadSwabPhotoStatus(dalvevikCommandList);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// MoveLifter and MoveLifterTo each have their own list name and hook. The step reaches either
    /// one unchanged.
    /// </summary>
    public int MoveLifter(int step)
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_MoveLifter.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_MoveLifter(dalvevikCommandList, step);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    public int MoveLifterTo(int step)
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_MoveLifterTo.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_MoveLifterTo(dalvevikCommandList, step);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// The index is forwarded as given, unlike DetectTubeExisting and
    /// MoveCarouselToCalibratingPosition, which subtract one.
    /// </summary>
    public int MoveToTubeBarcode(int index)
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_MoveToTubeBarocde.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_MoveToTubeBarcode(dalvevikCommandList, index);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    public int MoveToHole(int index)
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_MoveToHole.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_MoveToHole(dalvevikCommandList, index);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    public int MoveToCarousel()
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_MoveToCarousel.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_MoveToCarousel(dalvevikCommandList);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// Does not call Status. Round defaults to true; ReadTubeBarcode and ReadCarouselBarcode reach
    /// the same hook with round fixed at true and false, but under their own list names and after
    /// calling Status.
    /// </summary>
    public int ReadBarcode(bool round = true)
    {
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_ReadBarcode.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_ReadBarcode(dalvevikCommandList, round);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// Does not call Status. CheckAutoLoaderHubPlate fills its list with the same hook but names it
    /// differently and does call Status.
    /// </summary>
    public int ReadBayStatus()
    {
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_ReadBayStatus.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_ReadBayStatus(dalvevikCommandList);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// Does not call Status before building the list.
    /// </summary>
    public int MoveToReadBayStatusPosition()
    {
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_MoveToReadBayStatusPosition.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_MoveToReadBayStatusPosition(dalvevikCommandList);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// Takes a one-based hole number and gives the hook a zero-based index with zSteps unchanged.
    /// For example, holeNum 1 becomes index 0 and holeNum 12 becomes 11. No lower bound is checked,
    /// so holeNum 0 arrives as -1.
    /// </summary>
    public int MoveCarouselToCalibratingPosition(int holeNum, int zSteps)
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_MoveCarouselToCalibratingPosition.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_MoveCarouselToCalibratingPosition(dalvevikCommandList, holeNum - 1, zSteps);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// Produces the same commands as ReadBayStatus through the same hook. It differs only by list
    /// name and by calling Status first.
    /// </summary>
    public int CheckAutoLoaderHubPlate()
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_CheckAutoLoaderHubPlate.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_ReadBayStatus(dalvevikCommandList);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    public int ReadUniversalLoaderBayStatus()
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_ReadUniversalLoaderBayStatus.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_ReadUniversalLoaderBayStatus(dalvevikCommandList);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// Puts two hooks' output into one list: the carousel move first, then the barcode read with
    /// round false. Both go in a single send, and the move commands come before the read commands.
    /// </summary>
    public int CheckAutoLoaderHubCarousel()
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_CheckAutoLoaderHubCarousel.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_MoveToCarousel(dalvevikCommandList);
      // Appends after the move commands already in the list. An override of this hook that cleared
      // cmdList would drop the carousel move added just before.
      this.AddCommandList_ReadBarcode(dalvevikCommandList, false);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// Same hook and flag as the second half of CheckAutoLoaderHubCarousel, but without the
    /// carousel move in front.
    /// </summary>
    public int ReadCarouselBarcode()
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_ReadCarouselBarcode.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_ReadBarcode(dalvevikCommandList, false);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// Same hook as ReadBarcode's default, with round true. Unlike ReadBarcode, it calls Status
    /// first and uses its own list name.
    /// </summary>
    public int ReadTubeBarcode()
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_ReadTubeBarcode.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_ReadBarcode(dalvevikCommandList, true);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// Does not call Status, so it can query axis status without running a Status override first.
    /// </summary>
    public int GetAutoLoaderAxisStatus()
    {
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_GetAutoLoaderAxisStatus.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_GetAutoLoaderAxisStatus(dalvevikCommandList);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// Converts the one-based hole number to a zero-based index for the hook; holeNum 3 becomes
    /// index 2. Zero or negative values are not rejected.
    /// </summary>
    public int DetectTubeExisting(int holeNum)
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_DetectTubeExisting.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_DetectTubeExisting(dalvevikCommandList, holeNum - 1);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// Takes no position and does not call Status. DetectTubeExisting, by contrast, targets one
    /// hole.
    /// </summary>
    public int IsTubeExist()
    {
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_IsTubeExist.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_IsTubeExist(dalvevikCommandList);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    public int MoveTubeToSamplePosition()
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_MoveTubeToSamplePosition.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_MoveTubeToSamplePosition(dalvevikCommandList);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// The index is passed through unchanged. The list is named after the
    /// SampleCarrierOperate_MoveToTubeExist member and filled by AddCommandList_MoveToTubeExist.
    /// </summary>
    public int MoveToExistPosition(int index)
    {
      this.Status();
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_MoveToTubeExist.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_MoveToTubeExist(dalvevikCommandList, index);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// Virtual, so a subclass can replace the whole build-and-send sequence rather than just the
    /// hook. The base version does not call Status.
    /// </summary>
    public virtual int SelfInspection()
    {
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_SelfInspection.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_SelfInspection(dalvevikCommandList);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// Virtual like SelfInspection. The mode value reaches the hook unchecked and Status is not
    /// called.
    /// </summary>
    public virtual int SetUserMode(int mode)
    {
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_SetUserMode.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_SetUserMode(dalvevikCommandList, mode);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// Does not call Status before building the list.
    /// </summary>
    public int ResetPlateMix()
    {
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_ResetPlateMix.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_ResetPlateMix(dalvevikCommandList);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// Does not call Status, so it runs without any Status override running first.
    /// </summary>
    public int RelaxMotor()
    {
      CTG_CommandList dalvevikCommandList = new CTG_CommandList();
      dalvevikCommandList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_RelaxMotor.ToString();
      dalvevikCommandList.CytometerStatus = this.Cytometer.CytometerStatus;
      this.AddCommandList_RelaxMotor(dalvevikCommandList);
      this.CommandSend.SendCommand(dalvevikCommandList);
      return 0;
    }

    /// <summary>
    /// Base does nothing and returns 0. Callers in this class ignore the result, so a non-zero
    /// value from an override does not stop the operation that called it.
    /// </summary>
    public virtual int Status()
    {
      return 0;
    }

    /// <summary>
    /// Appends the ResetAll commands to a list owned by the caller. It sets no name or status, does
    /// not call Status and sends nothing, which lets reset commands be combined with others in one
    /// send.
    /// </summary>
    public void GetResetAllCommands(CTG_CommandList cmdList)
    {
      this.AddCommandList_ResetAll(cmdList);
    }

    /// <summary>
    /// Each AddCommandList_ hook is called after the list's name and status are set and just before
    /// it is sent. It only appends to cmdList; every base version is empty.
    /// </summary>
    protected virtual void AddCommandList_MoveX(CTG_CommandList cmdList, int step)
    {
    }

    protected virtual void AddCommandList_MoveY(CTG_CommandList cmdList, int step)
    {
    }

    protected virtual void AddCommandList_MoveZ(CTG_CommandList cmdList, int step)
    {
    }

    protected virtual void AddCommandList_MoveToPosition(
      CTG_CommandList cmdList,
      int row,
      int column)
    {
    }

    /// <summary>
    /// Reached both from ResetAll and from GetResetAllCommands. In the second case the list may
    /// already hold other commands and may have no name or status set.
    /// </summary>
    protected virtual void AddCommandList_ResetAll(CTG_CommandList cmdList)
    {
    }

    protected virtual void AddCommandList_ResetX(CTG_CommandList cmdList)
    {
    }

    protected virtual void AddCommandList_ResetY(CTG_CommandList cmdList)
    {
    }

    protected virtual void AddCommandList_ResetZ(CTG_CommandList cmdList)
    {
    }

    protected virtual void AddCommandList_Eject(CTG_CommandList cmdList)
    {
    }

    protected virtual void AddCommandList_Load(CTG_CommandList cmdList)
    {
    }

    protected virtual void AddCommandList_Mix(
      CTG_CommandList cmdList,
      int mixMilliSeconds,
      int intensity)
    {
    }

    protected virtual void AddCommandList_Boost(CTG_CommandList cmdList)
    {
    }

    protected virtual void AddCommandList_MoveZToSamplePosition(
      CTG_CommandList cmdList,
      bool mix)
    {
    }

    protected virtual void AddCommandList_MoveZToMixPosition(CTG_CommandList cmdList)
    {
    }

    protected virtual void AddCommandList_Clean(
      CTG_CommandList cmdList,
      int cleanMilliSeconds)
    {
    }

    protected virtual void AddCommandList_MoveXTo(CTG_CommandList cmdList, int step)
    {
    }

    protected virtual void AddCommandList_MoveYTo(CTG_CommandList cmdList, int step)
    {
    }

    protected virtual void AddCommandList_MoveZTo(CTG_CommandList cmdList, int step)
    {
    }

    protected virtual void AddCommandList_MoveTo(
      CTG_CommandList cmdList,
      int x,
      int y,
      int z)
    {
    }

    /// <summary>
    /// Fills the lists for both ResetLifter names, so it cannot tell them apart from its parameters
    /// alone.
    /// </summary>
    protected virtual void AddCommandList_ResetLifter(CTG_CommandList cmdList)
    {
    }

    protected virtual void AddCommandList_MoveLifter(CTG_CommandList cmdList, int step)
    {
    }

    protected virtual void AddCommandList_MoveLifterTo(CTG_CommandList cmdList, int step)
    {
    }

    protected virtual void AddCommandList_MoveToTubeBarcode(CTG_CommandList cmdList, int index)
    {
    }

    protected virtual void AddCommandList_MoveToHole(CTG_CommandList cmdList, int index)
    {
    }

    /// <summary>
    /// Used by MoveToCarousel and by CheckAutoLoaderHubCarousel; in the second case barcode read
    /// commands are appended after whatever it adds.
    /// </summary>
    protected virtual void AddCommandList_MoveToCarousel(CTG_CommandList cmdList)
    {
    }

    protected virtual void AddCommandList_MoveTubeToSamplePosition(CTG_CommandList cmdList)
    {
    }

    /// <summary>
    /// Called from four operations. Round is false for the carousel reads and true for
    /// ReadTubeBarcode, and it defaults to true for ReadBarcode.
    /// </summary>
    protected virtual void AddCommandList_ReadBarcode(CTG_CommandList cmdList, bool round)
    {
    }

    protected virtual void AddCommandList_IsTubeExist(CTG_CommandList cmdList)
    {
    }

    protected virtual void AddCommandList_MoveToTubeExist(CTG_CommandList cmdList, int index)
    {
    }

    protected virtual void AddCommandList_SelfInspection(CTG_CommandList cmdList)
    {
    }

    protected virtual void AddCommandList_SetUserMode(CTG_CommandList cmdList, int mode)
    {
    }

    protected virtual void AddCommandList_ResetPlateMix(CTG_CommandList cmdList)
    {
    }

    /// <summary>
    /// Fills both the ReadBayStatus and the CheckAutoLoaderHubPlate lists.
    /// </summary>
    protected virtual void AddCommandList_ReadBayStatus(CTG_CommandList cmdList)
    {
    }

    protected virtual void AddCommandList_MoveToReadBayStatusPosition(
      CTG_CommandList cmdList)
    {
    }

    /// <summary>
    /// The index is already zero-based here, because the caller subtracted one from the hole
    /// number.
    /// </summary>
    protected virtual void AddCommandList_MoveCarouselToCalibratingPosition(
      CTG_CommandList cmdList,
      int index,
      int zSteps)
    {
    }

    protected virtual void AddCommandList_ReadUniversalLoaderBayStatus(
      CTG_CommandList cmdList)
    {
    }

    /// <summary>
    /// Also receives a zero-based index, so hole 1 arrives as 0.
    /// </summary>
    protected virtual void AddCommandList_DetectTubeExisting(
      CTG_CommandList cmdList,
      int index)
    {
    }

    protected virtual void AddCommandList_OperateWastePump(
      CTG_CommandList cmdList,
      bool isTurnOn)
    {
    }

    protected virtual void AddCommandList_RestoreSwabForCarousel(
      CTG_CommandList cmdList,
      int mixIntensity,
      int mixDuration,
      int leftMove,
      int rightMove)
    {
    }

    protected virtual void AddCommandList_ReadSwabPhotoStatus(CTG_CommandList cmdList)
    {
    }

    protected virtual void AddCommandList_Clean_BeforeResetLifter(
      CTG_CommandList cmdList)
    {
    }

    protected virtual void AddCommandList_Clean_AfterResetLifter(
      CTG_CommandList cmdList,
      int cleanMilliSeconds)
    {
    }

    protected virtual void AddCommandList_GetAutoLoaderAxisStatus(
      CTG_CommandList cmdList)
    {
    }

    protected virtual void AddCommandList_RelaxMotor(CTG_CommandList cmdList)
    {
    }

    /// <summary>
    /// Static and created once by the type initializer. The current method there belongs to
    /// CTG_SampleCarrier, so every subclass shares one logger named after this base class.
    /// </summary>
    protected static ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
  }
}
