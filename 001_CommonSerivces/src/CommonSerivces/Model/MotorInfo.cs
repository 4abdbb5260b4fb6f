/*
 * Groups one motor's data into named sections, each a class of string properties, so every value
 * is held as text and nothing here parses or range-checks it. MotorInfo is the root and owns one
 * instance of each section, created at construction, so nested properties can be set without null
 * checks. The torque sensor section types are reused: ZeroOfTorqueSensor fills all four zero-point
 * slots and ThreeTorqueSensorCalibrationCoefficient fills the three per-sensor coefficient slots.
 * Renaming a property changes its name in any JSON produced with Newtonsoft's default settings.
 */
namespace CommonSerivces.Model
{
    public class UserParamersOne
    {
        public string  指拨模式{get;set;}
        public string  启动模式{get;set;}
        public string  停机时间{get;set;}
        public string  限速值{get;set;}
        public string  前飞{get;set;}
        public string  后飞{get;set;}
        public string  限流{get;set;}
        public string  温度预警{get;set;}
        public string  温度保护{get;set;}
        public string  无码表支持{get;set;}
        public string  轮胎周长{get;set;}
        public string  电机系列号{get;set;}
        /// <summary>
        /// The prefixes eco, norm, sport, turbo and smart each get one 助力比增益 and one 加速度增益
        /// property.
        /// </summary>
        public string  eco助力比增益{get;set;}
        public string  eco加速度增益{get;set;}
        public string  norm助力比增益{get;set;}
        public string  norm加速度增益{get;set;}
        public string  sport助力比增益{get;set;}
        public string  sport加速度增益{get;set;}
        public string  turbo助力比增益{get;set;}
        public string  turbo加速度增益{get;set;}
        public string  smart助力比增益{get;set;}
        public string  smart加速度增益{get;set;}
        public string  速度检测信号个数{get;set;}
        public string  踏频启动信号个数{get;set;}
        public string  速度传感器信号来源{get;set;}
        public string  轮胎周长微调{get;set;}
        public string  低压保护阈值{get;set;}
        public string  推行限速{get;set;}
        public string  推行马达转速{get;set;}
        public string  下降速度{get;set;}
    }

    public class UserParamersTwo
    {
       
        public string  俯仰角零度偏移{get;set;}
        public string  横滚角零度偏移{get;set;}
        public string  支持角度传感器标志{get;set;}
        public string  尾灯工作模式{get;set;}
        public string  前灯电压{get;set;}
        public string  尾灯电压 { get; set; }
    }

    public class MotorParamers
    {
        /// <summary>
        /// 额定功率 through 额定电压 are plain strings; their units and formats depend on whatever code
        /// fills them.
        /// </summary>
        public string 额定功率 { get; set; }
        public string  额定转速{get;set;}
        public string  定子电阻{get;set;}
        public string  定子Lq{get;set;}
        public string  定子Ld{get;set;}
        public string  反电动势{get;set;}
        public string  额定电压{get;set;}
    }

    public class ProductionInformation
    {
        public string  生产商{get;set;}
        public string  生产地{get;set;}
        public string  生产日期{get;set;}
    }

    public class RunningHistory
    {
        /// <summary>
        /// Holds three groups: 开机次数 and 使用时间, then thirteen entries from 过流保护 to PBU校验失败, then
        /// 最高温度/最低温度 pairs for PCB, 绕组 and MCU.
        /// </summary>
        public string  开机次数{get;set;}
        public string  使用时间{get;set;}

        public string  过流保护{get;set;}
        public string  低压保护{get;set;}
        public string  过压保护{get;set;}
        public string  堵转保护{get;set;}
        public string  过热保护{get;set;}
        public string  SPS故障{get;set;}
        public string  TQS故障{get;set;}
        public string  霍尔故障{get;set;}
        public string  马达缺相{get;set;}
        public string  NTC故障{get;set;}
        public string  BMS校验失败{get;set;}
        public string  HMI校验失败{get;set;}
        public string  PBU校验失败{get;set;}

        public string  PCB最高温度{get;set;}
        public string  PCB最低温度{get;set;}
        public string  绕组最高温度{get;set;}
        public string  绕组最低温度{get;set;}
        public string  MCU最高温度{get;set;}
        public string  MCU最低温度{get;set;}
    }

    public class RunningHistoryTwo
    {
        /// <summary>
        /// This second history section is kept separate from RunningHistory, and each of its eight
        /// entries ends in 次数.
        /// </summary>
        public string  MCU故障次数{get;set;}
        public string  踏频故障次数{get;set;}
        public string  指拨故障次数{get;set;}
        public string  MOS短路次数{get;set;}
        public string  电压异常次数{get;set;}
        public string  电路异常次数{get;set;}
        public string  TE_MCU异常次数{get;set;}
        public string  TE电路异常次数{get;set;}
    }

    public class CyclingHistory
    {
        public string  ODO里程{get;set;}
        public string  ODO时间{get;set;}
        public string  TRIP里程{get;set;}
        public string  TRIP时间{get;set;}
    }

    public class ZeroOfTorqueSensor
    {
        /// <summary>
        /// MotorInfo uses this type four times, once for the single sensor and once for each sensor
        /// of the three-sensor set, and 传感器序号 is stored in each instance.
        /// </summary>
        public string  传感器序号{get;set;}
        public string  历史数值{get;set;}
        public string  最大值{get;set;}
        public string  最小值{get;set;}
        public string  当前值{get;set;}
    }

    public class TorqueSensorCalibrationCoefficient
    {
        /// <summary>
        /// Only the single-sensor slot uses this shape; the three-sensor set keeps one start value
        /// on MotorInfo.三力矩启动值 instead.
        /// </summary>
        public string  启动值{get;set;}
        public string  标定系数{get;set;}
    }

    public class ThreeTorqueSensorCalibrationCoefficient
    {
        public string  传感器序号{get;set;}
        public string  标定系数{get;set;}
    }

    public class MotorInfo
    {
        /// <summary>
        /// These four strings and 三力矩启动值 start as null, unlike the section objects below.
        /// </summary>
        public string customStrOne { get; set; }
        public string customStrTwo { get; set; }
        public string customStrThree { get; set; }
        public string CustomInfo { get; set; }
        /// <summary>
        /// The initializers run for each MotorInfo, so every instance gets its own section objects
        /// and setting a nested value never touches another instance.
        /// </summary>
        public UserParamersOne userParamersOne { get; set; } = new UserParamersOne();
        public UserParamersTwo userParamersTwo { get; set; } = new UserParamersTwo();
        /// <summary>
        /// This property shares its type's name; C# resolves MotorParamers to the property in
        /// member access and to the type in type positions.
        /// </summary>
        public MotorParamers MotorParamers { get; set; } = new MotorParamers();
        public ProductionInformation productionInformation { get; set; } = new ProductionInformation();
        public RunningHistory runningHistory { get; set; } = new RunningHistory();
        public RunningHistoryTwo runningHistoryTwo { get; set; } = new RunningHistoryTwo();
        public CyclingHistory cyclingHistory { get; set; } = new CyclingHistory();
        public ZeroOfTorqueSensor 单力矩传感器零点值 { get; set; } = new ZeroOfTorqueSensor();
        public TorqueSensorCalibrationCoefficient 单力矩传感器校正信息 { get; set; } = new TorqueSensorCalibrationCoefficient();
        public ZeroOfTorqueSensor 三力矩1传感器零点值 { get; set; } = new ZeroOfTorqueSensor();
        public ThreeTorqueSensorCalibrationCoefficient 三力矩1传感器标定系数 { get; set; } = new ThreeTorqueSensorCalibrationCoefficient();       
        public ZeroOfTorqueSensor 三力矩2传感器零点值 { get; set; } = new ZeroOfTorqueSensor();
        public ThreeTorqueSensorCalibrationCoefficient 三力矩2传感器标定系数 { get; set; } = new ThreeTorqueSensorCalibrationCoefficient();
        public ZeroOfTorqueSensor 三力矩3传感器零点值 { get; set; } = new ZeroOfTorqueSensor();
        public ThreeTorqueSensorCalibrationCoefficient 三力矩3传感器标定系数 { get; set; } = new ThreeTorqueSensorCalibrationCoefficient();

        public string 三力矩启动值 { get; set; }
    }
}
