/*
 * Holds static helpers for the conveyor calibration wizard. The calculation methods turn two
 * encoder readings and two or three taught points into a travel distance, a signed count, a curve
 * factor, counts per metre, and a frame transformation built from the plane of the points. The
 * configuration methods go from a configuration to a domain, then a type, then an attribute. They
 * write base-frame position and orientation into that attribute, or put the curve factor into the
 * first parameter named Factor, then save and activate it. The write methods log and return false
 * on failure, while the lookup methods throw on null input.
 */
namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Conveyor
{
    using DRAVEVIO.Robotics.Paint;
    using DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration;
    using DRAVEVIO.Robotics.Paint.Convert;
    using DRAVEVIO.Robotics.Paint.Logging;
    using DRAVEVIO.Robotics.Paint.Math;
    using DRAVEVIO.Robotics.Paint.PIB;
    using System;
    using System.Collections.Generic;
    using System.Text;

    public class WizardHelper
    {
        /// <summary>
        /// Returns distance per encoder count, e.g. 500 / 5000 = 0.1. A count below 1, including
        /// zero and any negative count, logs an error and returns -1.0 instead of dividing.
        /// </summary>
        public static double CalculateCurveFactor(double measuredDistance, double measuredCount)
        {
            if (measuredCount < 1.0)
            {
                DRAVEVIO.Robotics.Paint.Logging.Log.Msg(Log.Severity.Error, "WizardHelper, CalculateCurveFactor: measuredCount < 1.0");
                return -1.0;
            }
            double factor = measuredDistance / measuredCount;
            DRAVEVIO.Robotics.Paint.Logging.Log.Msg(Log.Severity.Information, "WizardHelper, CalculateCurveFactor: " + measuredDistance.ToString() + "(dist)/" + measuredCount.ToString() + "(count) = " + factor.ToString());
            return factor;
        }

        /// <summary>
        /// Only an exactly zero distance is guarded, returning 0.0. The distance is divided by
        /// 1000, so millimetres in give counts per metre out: 5000 counts over 250 mm give 5000 /
        /// 0.25 = 20000.
        /// </summary>
        public static double CalculateCountsPerMeter(double measuredCount, double measuredDistance)
        {
            if (measuredDistance == 0.0)
            {
                return 0.0;
            }
            return measuredCount / (measuredDistance / 1000.0);
        }

        /// <summary>
        /// Stops at the first parameter named Factor, ignoring case. It sets the value, saves that
        /// collection and returns the result of Activate, so no later collection or parameter is
        /// touched. An empty list or no match returns false, and so does a failed save, in which
        /// case Activate is not called.
        /// </summary>
        public static bool ApplyCurveFactor(double curveFactor, List<EditParameters> parameterCollections)
        {
            foreach (EditParameters parameters in parameterCollections)
            {
                foreach (EditParameter parameter in parameters.List)
                {
                    if (parameter.Name.Equals("Factor", StringComparison.OrdinalIgnoreCase))
                    {
                        parameter.Value = curveFactor;
                        if (!parameters.Save())
                        {
                            DRAVEVIO.Robotics.Paint.Logging.Log.Msg(Log.Severity.Error, "WizardHelper, parameters.Save() == false");
                            return false;
                        }
                        return parameters.Activate();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The three lookups chain configuration to domain, domain to type and type to attribute.
        /// Each throws on null input, so a failed earlier lookup surfaces at the next step.
        /// </summary>
        public static Domain GetConfigurationDomain(DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration.Configuration configuration, string domainName)
        {
            if (configuration == null)
            {
                throw new Exception("WizardHelper::GetConfigurationDomain, configuration == null");
            }
            return configuration.GetDomain(domainName);
        }

        public static DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration.Type GetConfigurationType(Domain domain, string typeName)
        {
            if (domain == null)
            {
                throw new Exception("WizardHelper::GetConfigurationType, domain == null");
            }
            return domain.GetType(typeName);
        }

        public static DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration.Attribute GetConfigurationAttribute(DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration.Type type, string attributeName)
        {
            if (type == null)
            {
                throw new Exception("WizardHelper::GetConfigurationAttribute, type == null");
            }
            return type.GetAttribute(attributeName);
        }

        /// <summary>
        /// Returns the attribute's base_frame_coordinated value.
        /// </summary>
        public static string GetBaseFrameCoordinatedBy(DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration.Attribute attributes)
        {
            return attributes.GetValue("base_frame_coordinated");
        }

        public static bool IsBaseFrameCoordinatedByExternalAxis(DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration.Attribute attributes)
        {
            // Any non-empty base_frame_coordinated value counts as coordination by an external
            // axis.
            return (GetBaseFrameCoordinatedBy(attributes).Length > 0);
        }

        /// <summary>
        /// configuration is dereferenced for IsMaster before any other check, so it must be
        /// non-null. A non-master configuration, a null vector or null attributes each log and
        /// return false before anything is written.
        /// </summary>
        public static bool SetBaseFramePos(DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration.Configuration configuration, Vector vector, DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration.Attribute attributes)
        {
            uint code = 0;
            if (!configuration.IsMaster)
            {
                DRAVEVIO.Robotics.Paint.Logging.Log.Msg(Log.Severity.Error, "WizardHelper::ApplyConfiguration, Configuration.IsMaster == false");
                return false;
            }
            if (vector == null)
            {
                DRAVEVIO.Robotics.Paint.Logging.Log.Msg(Log.Severity.Error, "WizardHelper::ApplyConfiguration, vector == null");
                return false;
            }
            if (attributes == null)
            {
                DRAVEVIO.Robotics.Paint.Logging.Log.Msg(Log.Severity.Error, "WizardHelper::ApplyConfiguration, attributes == null");
                return false;
            }
            // Each coordinate is divided by 1000 before writing, e.g. an X of 1250 is stored as
            // 1.25. Any return code other than 0x48000 counts as failure, and writing stops there
            // with the earlier coordinates already set.
            code = attributes.Set("base_frame_pos_x", DRAVEVIO.Robotics.Paint.Convert.Convert.ToString(vector.X / 1000.0));
            if (code != 0x48000)
            {
                DRAVEVIO.Robotics.Paint.Logging.Log.Msg(Log.Severity.Error, "WizardHelper::ApplyConfiguration, failed to set attribute 'base_frame_pos_x'");
                return false;
            }
            code = attributes.Set("base_frame_pos_y", DRAVEVIO.Robotics.Paint.Convert.Convert.ToString(vector.Y / 1000.0));
            if (code != 0x48000)
            {
                DRAVEVIO.Robotics.Paint.Logging.Log.Msg(Log.Severity.Error, "WizardHelper::ApplyConfiguration, failed to set attribute 'base_frame_pos_y'");
                return false;
            }
            code = attributes.Set("base_frame_pos_z", DRAVEVIO.Robotics.Paint.Convert.Convert.ToString(vector.Z / 1000.0));
            if (code != 0x48000)
            {
                DRAVEVIO.Robotics.Paint.Logging.Log.Msg(Log.Severity.Error, "WizardHelper::ApplyConfiguration, failed to set attribute 'base_frame_pos_z'");
                return false;
            }
            // The log line repeats the same divided values that were written.
            StringBuilder builder = new StringBuilder();
            builder.Append("WizardHelper::SetBaseFramePos::Set=");
            builder.Append(" base_frame_pos_x = " + DRAVEVIO.Robotics.Paint.Convert.Convert.ToString(vector.X / 1000.0));
            builder.Append(", base_frame_pos_y = " + DRAVEVIO.Robotics.Paint.Convert.Convert.ToString(vector.Y / 1000.0));
            builder.Append(", base_frame_pos_z = " + DRAVEVIO.Robotics.Paint.Convert.Convert.ToString(vector.Z / 1000.0));
            DRAVEVIO.Robotics.Paint.Logging.Log.Msg(Log.Severity.Information, builder.ToString());
            return true;
        }

        /// <summary>
        /// Has the same preconditions and partial-write behaviour as SetBaseFramePos, but the
        /// values are written unscaled.
        /// </summary>
        public static bool SetBaseFrameOrient(DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration.Configuration configuration, Rotation rotation, DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration.Attribute attributes)
        {
            uint code = 0;
            if (!configuration.IsMaster)
            {
                DRAVEVIO.Robotics.Paint.Logging.Log.Msg(Log.Severity.Error, "WizardHelper::ApplyConfiguration, Configuration.IsMaster == false");
                return false;
            }
            if (rotation == null)
            {
                DRAVEVIO.Robotics.Paint.Logging.Log.Msg(Log.Severity.Error, "WizardHelper::ApplyConfiguration, rotation == null");
                return false;
            }
            if (attributes == null)
            {
                DRAVEVIO.Robotics.Paint.Logging.Log.Msg(Log.Severity.Error, "WizardHelper::ApplyConfiguration, attributes == null");
                return false;
            }
            // The quaternion is stored scalar first: u0 takes qw, then u1 to u3 take qx, qy and
            // qz.
            code = attributes.Set("base_frame_orient_u0", DRAVEVIO.Robotics.Paint.Convert.Convert.ToString(rotation.qw));
            if (code != 0x48000)
            {
                DRAVEVIO.Robotics.Paint.Logging.Log.Msg(Log.Severity.Error, "WizardHelper::ApplyConfiguration, failed to set attribute 'base_frame_orient_u0'");
                return false;
            }
            code = attributes.Set("base_frame_orient_u1", DRAVEVIO.Robotics.Paint.Convert.Convert.ToString(rotation.qx));
            if (code != 0x48000)
            {
                DRAVEVIO.Robotics.Paint.Logging.Log.Msg(Log.Severity.Error, "WizardHelper::ApplyConfiguration, failed to set attribute 'base_frame_orient_u1'");
                return false;
            }
            code = attributes.Set("base_frame_orient_u2", DRAVEVIO.Robotics.Paint.Convert.Convert.ToString(rotation.qy));
            if (code != 0x48000)
            {
                DRAVEVIO.Robotics.Paint.Logging.Log.Msg(Log.Severity.Error, "WizardHelper::ApplyConfiguration, failed to set attribute 'base_frame_orient_u2'");
                return false;
            }
            code = attributes.Set("base_frame_orient_u3", DRAVEVIO.Robotics.Paint.Convert.Convert.ToString(rotation.qz));
            if (code != 0x48000)
            {
                DRAVEVIO.Robotics.Paint.Logging.Log.Msg(Log.Severity.Error, "WizardHelper::ApplyConfiguration, failed to set attribute 'base_frame_orient_u3'");
                return false;
            }
            StringBuilder builder = new StringBuilder();
            builder.Append("WizardHelper::SetBaseFrameOrient::Set=");
            builder.Append(" base_frame_orient_u0 = " + DRAVEVIO.Robotics.Paint.Convert.Convert.ToString(rotation.qw));
            builder.Append(", base_frame_orient_u1 = " + DRAVEVIO.Robotics.Paint.Convert.Convert.ToString(rotation.qx));
            builder.Append(", base_frame_orient_u2 = " + DRAVEVIO.Robotics.Paint.Convert.Convert.ToString(rotation.qy));
            builder.Append(", base_frame_orient_u3 = " + DRAVEVIO.Robotics.Paint.Convert.Convert.ToString(rotation.qz));
            DRAVEVIO.Robotics.Paint.Logging.Log.Msg(Log.Severity.Information, builder.ToString());
            return true;
        }

        /// <summary>
        /// Euclidean distance between the two translations, so the order does not matter: (0,0,0)
        /// and (300,400,0) give 500.
        /// </summary>
        public static double CalculateMeasuredDistance(DRAVEVIO.Robotics.Paint.Math.Transformation v1World, DRAVEVIO.Robotics.Paint.Math.Transformation v2World)
        {
            return (v2World.Translation - v1World.Translation).Length;
        }

        /// <summary>
        /// Signed difference, second minus first: 1000 then 6000 gives 5000, and the reverse gives
        /// -5000, which callers reject as below 1.
        /// </summary>
        public static double CalculateMeasuredCount(double encoderSample1, double encoderSample2)
        {
            return encoderSample2 - encoderSample1;
        }

        public static Transformation CalculateTransformation(Vector v1World, Vector v1Base, Vector v2World, Vector v2Base, Vector v3World, Vector v3Base, bool rbf)
        {
            Vector p1;
            Vector p2;
            Vector p3;
            // rbf picks the base-frame positions, otherwise the world positions; the chosen points
            // are copied into new vectors.
            if (rbf)
            {
                p1 = new Vector(v1Base);
                p2 = new Vector(v2Base);
                p3 = new Vector(v3Base);
            }
            else
            {
                p1 = new Vector(v1World);
                p2 = new Vector(v2World);
                p3 = new Vector(v3World);
            }
            // Builds a right-handed frame: x runs from point 1 to point 2, z is normal to the
            // plane of all three points, and y = z × x lies in that plane. For example, p1 =
            // (0,0,0), p2 = (1000,0,0) and p3 = (0,500,0) give x = (1,0,0), z = (0,0,1) and y =
            // (0,1,0), an identity rotation.
            Vector xAxis = p2 - p1;
            xAxis.Normalize();
            // p3 only sets the plane and which side z faces. It need not be at a right angle to x,
            // because y is rebuilt from z and x.
            Vector inPlane = p3 - p1;
            Vector zAxis = Vector.CrossProduct(xAxis, inPlane);
            zAxis.Normalize();
            Vector yAxis = Vector.CrossProduct(zAxis, xAxis);
            yAxis.Normalize();
            // Each axis fills one row of the 3x3 matrix: x in row 0, y in row 1, z in row 2.
            Matrix matrix = new Matrix(3, 3);
            matrix[0, 0] = xAxis.X;
            matrix[0, 1] = xAxis.Y;
            matrix[0, 2] = xAxis.Z;
            matrix[1, 0] = yAxis.X;
            matrix[1, 1] = yAxis.Y;
            matrix[1, 2] = yAxis.Z;
            matrix[2, 0] = zAxis.X;
            matrix[2, 1] = zAxis.Y;
            matrix[2, 2] = zAxis.Z;
            Transformation transformation = new Transformation();
            // With rbf a new Rotation is built and assigned; otherwise the rotation already held
            // by the new Transformation is set in place.
            if (rbf)
            {
                p1 = -p1;
                Rotation rotation = new Rotation();
                rotation.SetFrom(matrix);
                transformation.Rotation = rotation;
            }
            else
            {
                transformation.Rotation.SetFrom(matrix);
            }
            // The origin of the frame is placed at the first taught point. For the robot base
            // frame it is negated: the robot base as seen from that point, with the conveyor
            // frame set to zero.
            transformation.Translation.SetFrom(p1);
            return transformation;
        }
    }
}
