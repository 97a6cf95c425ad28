/*
 * Gathers numeric codes for line frequency, status registers, attribute queries, power units and
 * sensor types as constants of one class.
 */
namespace Thorlabs.PM100D
{
    public class PM100DConstants
    {
        /// <summary>
        /// The Line Frequency
        /// </summary>
        public const double LineFreq50 = 50.0;
        /// <summary>
        /// Only 50 and 60 are defined as line frequency choices.
        /// </summary>
        public const double LineFreq60 = 60.0;

        /// <summary>
        /// PowerMeter Registers
        /// </summary>
        public const short RegSre       = 1;
        public const short RegEse       = 3;
        /// <summary>
        /// Oper, Ques, Meas and Aux each take five consecutive codes ordered Cond, Event, Enab,
        /// Ptr, Ntr, so Meas spans 14 to 18; with Stb, Sre, Esb and Ese on 0 to 3, codes 0 to 23
        /// are each used once.
        /// </summary>
        public const short RegMeasEnab  = 16;
        public const short RegMeasPtr   = 17;
        public const short RegMeasNtr   = 18;
        public const short RegOperEnab  = 6;
        public const short RegOperPtr   = 7;
        public const short RegOperNtr   = 8;
        public const short RegQuesEnab  = 11;
        public const short RegQuesPtr   = 12;
        public const short RegQuesNtr   = 13;
        public const short RegAuxEnab   = 21;
        public const short RegAuxPtr    = 22;
        public const short RegAuxNtr    = 23;
        public const short RegStb       = 0;
        public const short RegEsb       = 2;
        public const short RegMeasCond  = 14;
        public const short RegMeasEvent = 15;
        public const short RegOperCond  = 4;
        public const short RegOperEvent = 5;
        public const short RegQuesCond  = 9;
        public const short RegQuesEvent = 10;
        public const short RegAuxCond   = 19;
        public const short RegAuxEvent  = 20;

        /// <summary>
        /// PowerMeter Attributes
        /// </summary>
        public const short AttrSetVal  = 0;
        /// <summary>
        /// Selectors take 0 to 3 without gaps, Set being 0.
        /// </summary>
        public const short AttrMinVal  = 1;
        public const short AttrMaxVal  = 2;
        public const short AttrDfltVal = 3;

        /// <summary>
        /// The Power Unit
        /// </summary>
        public const short PowerUnitWatt = 0;
        /// <summary>
        /// No power unit besides these two is defined.
        /// </summary>
        public const short PowerUnitDbm  = 1;

        /// <summary>
        /// The Sensor Type
        /// </summary>
        public const short SensorTypePdSingle = 1;  // Photodiode without specific filter type
        /// <summary>
        /// Sensor codes start at 1, so 0 matches none listed.
        /// </summary>
        public const short SensorTypeThermo   = 2;  // Thermopile
        public const short SensorTypePyro     = 3;  // PSV or Pyro
    }
}
