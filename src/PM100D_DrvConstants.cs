using System;

namespace Thorlabs.PM100D
{
    /// <summary>
    /// Selector codes and option values the driver passes as short arguments; they are fixed by the
    /// driver interface, so changing a number here sends a different request, not a renamed one.
    /// </summary>
    public class PM100D_DrvConstants
    {

        //    Registers                          Names                                     

        public const short RegSre				=	1;	//	Service Request Enable Register                          
        /// <summary>
        /// Register selectors are not in numeric order; each value must stay unique, since two
        /// names sharing a number would address the same register.
        /// </summary>
        public const short RegEse				=	3;	//	Event Service Request Enable Register                    
        public const short RegMeasEnab			=	16;	//	Scalar Measurement Status Enable Register                
        /// <summary>
        /// PTR and NTR filters choose whether a rising or falling condition bit is latched into the
        /// event register.
        /// </summary>
        public const short RegMeasPtr			=	17;	//	Scalar Measurement Sta. PTR Filter. Reg                  
        public const short RegMeasNtr			=	18;	//	Scalar Measurement Sta. NTR Filter. Reg                  
        public const short RegOperEnab			=	6;	//	Operation Status Enable Register                         
        public const short RegOperPtr			=	7;	//	Operation Status PTR Filter. Reg                        
        public const short RegOperNtr			=	8;	//	Operation Status NTR Filter. Reg                         
        public const short RegQuesEnab			=	11;	//	Questionable Status Enable Register                      
        public const short RegQuesPtr			=	12;	//	Questionable Status PTR Filter Register                  
        public const short RegQuesNtr			=	13;	//	Questionable Status NTR Filter Register                  
        public const short RegAuxEnab			=	21;	//	Auxiliary Questionable Status Enable Register       
        public const short RegAuxPtr			=	22;	//	Auxiliary Questionable Status PTR Filter Register        
        public const short RegAuxNtr			=	23;	//	Auxiliary Questionable Status NTR Filter Register        

        //  Register Readings                  

        public const short RegStb				=	0;   //	Status Byte Register                     
        /// <summary>
        /// These selectors are for reading, and the event registers among them hold latched bits
        /// rather than the live state shown by the conditional registers.
        /// </summary>
        public const short RegEsb				=	2;	//	Standard Event Register                                  
        public const short RegMeasCond			=	14;	//  Scalar Measurement Status Conditional Register           
        public const short RegMeasEvent			=	15;	//  Scalar Measurement Status Event Register                
        public const short RegOperCond			=	4;	//  Operation Status Conditional Register                    
        public const short RegOperEvent			=	5;	//  Operation Status Event Register                                         
        public const short RegQuesCond			=	9;	//  Questionable Status Conditional Register                 
        public const short RegQuesEvent			=	10;	//  Questionable Status Event Register                       
        public const short RegAuxCond			=	19;	//  Auxiliary Questionable Status Conditional Register       
        public const short RegAuxEvent			=	20;	//  Auxiliary Questionable Status Event Register            

        //    Attributes/Option        

        public const short AttrSetVal			=	0; 	//	SetValue
        /// <summary>
        /// Attribute options ask for the current, minimum, maximum or default value of one setting;
        /// only 0 to 3 are defined here.
        /// </summary>
        public const short AttrMinVal			=	1; 	//	MinValue
        public const short AttrMaxVal			=	2; 	//	MaxValue
        public const short AttrDfltVal			=	3; 	//	DefaultValue

        //	Power units and sensor types

        public const short PowerUnitWatt		=	0;
        public const short PowerUnitDbm			=	1;

        /// <summary>
        /// Sensor kinds start at 1, so 0 matches none of the named kinds.
        /// </summary>
        public const short SensorTypePdSingle	=	1;
        public const short SensorTypeThermo		=	2;
        public const short SensorTypePyro		=	3;

        //	Conventional Freq. Constants        
        public const double LineFreq50			=	50.0;
        /// <summary>
        /// Line frequencies are plain doubles in hertz, not coded selectors like the shorts above.
        /// </summary>
        public const double LineFreq60			=	60.0;

    }
}
