/*
 * Looks up coil geometry data by joining three singleton XML tables: geometry rows, plant rows and
 * tube-type rows. Most lookups run the same query, in which each geometry must find its plant by
 * IDPLANT and picks up zero or more tube types by geometry ID. The query yields one row per
 * geometry and tube-type pair, or one row with a default tube type when none match. Matches are
 * wrapped in Geometry objects, and most methods return only the first match in table order. Most
 * lookups filter on the plant ID in ParameterCache, so it must be set before they are called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using CoilDesign;

namespace welveVia
{
    [DataContract]
    class Geometries
    {
        /// <summary>
        /// The single shared object that GetInstance hands out; it is static, so every caller sees
        /// the same instance.
        /// </summary>
        [DataMember]
        private static Geometries instance;
        
        /// <summary>
        /// Backing store for GeometriesList; nothing in this class fills it, so it stays null until
        /// the setter is used.
        /// </summary>
        List<Geometry> GeometriesList_;

        private Geometries() { }

        internal List<Geometry> GeometriesList
        {
            get
            {
                return GeometriesList_;
            }
            set
            {
                GeometriesList_ = value;
            }
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        internal static Geometries GetInstance()
        {
            if (instance == null)
                instance = new Geometries();
            return instance;
        }

        /// <summary>
        /// Collects distinct SURF values for every joined row whose GEOM equals geom, across all
        /// plants. A geometry with several tube types yields several rows, so the Contains check
        /// drops the repeats. Surfaces A, A, B give [A, B], in order of first appearance.
        /// </summary>
        internal List<string> GetSurfacesForGeometry(string geom)
        {
            List<string> ret = new List<string>();
            try
            {
                XML_T_GEOMETRIES myGeometriesList = XML_T_GEOMETRIES.GetInstance();
                XML_T_PLANTS myPlantList = XML_T_PLANTS.GetInstance();
                XML_TIPO_TUBI myTipoTubi = XML_TIPO_TUBI.GetInstance();
                // A geometry with no plant row drops out here. One with no tube type survives the
                // left join with a fresh empty XML_TIPO_TUBO in its place.
                var data =
                    from p in myGeometriesList.GeometriesList
                    join p2 in myPlantList.PlantList on p.IDPLANT equals p2.ID
                    join p3 in myTipoTubi.TipoTubo on p.ID equals p3.IDGEOMETRY into tipotubotmp
                    from p4 in tipotubotmp.DefaultIfEmpty(new XML_TIPO_TUBO())
                    select new { g = p, p = p2, tb = p4 };

                Geometry geomet;
                foreach (var s in data.Where(x => x.g.GEOM == geom))
                {
                    geomet = new Geometry(s.g, s.p, s.tb);
                    if (!ret.Contains(geomet.SURF))
                        ret.Add(geomet.SURF);
                }
                return ret;
            }
            catch
            {
            }
            // Reached only after an exception, and returns whatever surfaces were gathered before
            // the failure, possibly none.
            return ret;
        }

        internal double GetMaxNominalThickness(string geom, int plantId)
        {
            // Sentinel value returned when no geometry matches or the loop throws. Rows with
            // MA_PR_NTMX of 2.5 and 3.0 give 3.0.
            double ret = -999999;
            // These singleton calls sit outside the try, so anything they throw reaches the
            // caller.
            XML_T_GEOMETRIES myGeometriesList = XML_T_GEOMETRIES.GetInstance();
            XML_T_PLANTS myPlantList = XML_T_PLANTS.GetInstance();
            XML_TIPO_TUBI myTipoTubi = XML_TIPO_TUBI.GetInstance();

            try
            {
                // Unlike the other lookups, this reads the geometry table alone, so geometries
                // with no plant row still count. GEOM must equal geom exactly.
                // Plant is the argument, not ParameterCache.
                foreach (XML_GEOMETRY g in myGeometriesList.GeometriesList.Where(w => w.IDPLANT == plantId && w.GEOM == geom))
                {
                    ret = Math.Max(g.MA_PR_NTMX, ret);
                }
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// Returns DM_DIA_TB of the first matching row, or 0 when nothing matches or the query
        /// throws. The SURF argument is compared with the row's GEOM column.
        /// </summary>
        internal double GetTubeDiameter(string SURF, string COIL_USE)
        {
            ArrayList theretval = new ArrayList();
            try
            {
                XML_T_GEOMETRIES myGeometriesList = XML_T_GEOMETRIES.GetInstance();
                XML_T_PLANTS myPlantList = XML_T_PLANTS.GetInstance();
                XML_TIPO_TUBI myTipoTubi = XML_TIPO_TUBI.GetInstance();
                var
                   data =
                       from p in myGeometriesList.GeometriesList
                       join p2 in myPlantList.PlantList on p.IDPLANT equals p2.ID
                       join p3 in myTipoTubi.TipoTubo on p.ID equals p3.IDGEOMETRY into tipotubotmp
                       from p4 in tipotubotmp.DefaultIfEmpty(new XML_TIPO_TUBO())
                       select new { g = p, p = p2, tb = p4 };

                Geometry g;
                // COIL_USE is a substring test, so a short code also matches any longer COIL_USE
                // that contains it. The plant ID is read from ParameterCache for each row tested.
                foreach (var s in data.Where(x => x.p.ID == ParameterCache.GetInstance().IDPLANT && x.g.GEOM == SURF && x.g.COIL_USE.Contains(COIL_USE)))
                {
                    g = new Geometry(s.g, s.p, s.tb);
                    return g.DM_DIA_TB;
                }
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// Returns DM_LG_NIP for the first row in the cached plant whose GEOM and SURF equal the
        /// arguments exactly and whose COIL_USE contains the given code. It returns 0 otherwise or
        /// on an exception.
        /// </summary>
        internal double GetNipLength(string GEOM, string COIL_USE, string SURF)
        {
            ArrayList theretval = new ArrayList();
            try
            {
                XML_T_GEOMETRIES myGeometriesList = XML_T_GEOMETRIES.GetInstance();
                XML_T_PLANTS myPlantList = XML_T_PLANTS.GetInstance();
                XML_TIPO_TUBI myTipoTubi = XML_TIPO_TUBI.GetInstance();
                var
                   data =
                       from p in myGeometriesList.GeometriesList
                       join p2 in myPlantList.PlantList on p.IDPLANT equals p2.ID
                       join p3 in myTipoTubi.TipoTubo on p.ID equals p3.IDGEOMETRY into tipotubotmp
                       from p4 in tipotubotmp.DefaultIfEmpty(new XML_TIPO_TUBO())
                       select new { g = p, p = p2, tb = p4 };

                Geometry g;
                foreach (var s in data.Where(x => x.p.ID == ParameterCache.GetInstance().IDPLANT && x.g.GEOM == GEOM && x.g.SURF == SURF && x.g.COIL_USE.Contains(COIL_USE)))
                {
                    g = new Geometry(s.g, s.p, s.tb);
                    return g.DM_LG_NIP;
                }
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// Works in two modes. With NoSurfST true, SURF is ignored and only rows flagged SURF_ST
        /// qualify. With it false, SURF_ST is not checked and SURF must match. Either way it
        /// returns the first match in the cached plant, or null.
        /// </summary>
        internal Geometry FindGeometryBySurfaceState(string geom, string SURF, bool NoSurfST, string COIL_USE)
        {
            ArrayList theretval = new ArrayList();
            try
            {
                XML_T_GEOMETRIES myGeometriesList = XML_T_GEOMETRIES.GetInstance();
                XML_T_PLANTS myPlantList = XML_T_PLANTS.GetInstance();
                XML_TIPO_TUBI myTipoTubi = XML_TIPO_TUBI.GetInstance();
                var
                   data =
                       from p in myGeometriesList.GeometriesList
                       join p2 in myPlantList.PlantList on p.IDPLANT equals p2.ID
                       join p3 in myTipoTubi.TipoTubo on p.ID equals p3.IDGEOMETRY into tipotubotmp
                       from p4 in tipotubotmp.DefaultIfEmpty(new XML_TIPO_TUBO())
                        select new { g = p, p = p2, tb = p4 };

                if (NoSurfST)
                {
                    // In this branch NoSurfST is true, so the comparison keeps only rows whose
                    // SURF_ST is true.
                    foreach (var s in data.Where(x => x.p.ID == ParameterCache.GetInstance().IDPLANT && x.g.GEOM == geom && x.g.SURF_ST == NoSurfST && x.g.COIL_USE.Contains(COIL_USE)))
                    {
                        return new Geometry(s.g, s.p, s.tb);
                    }
                    // Returns null here rather than falling through to the SURF search below.
                    return null;
                }

                foreach (var s in data.Where(x => x.p.ID == ParameterCache.GetInstance().IDPLANT && x.g.GEOM == geom && x.g.SURF == SURF && x.g.COIL_USE.Contains(COIL_USE)))
                {
                    return new Geometry(s.g, s.p, s.tb);
                }

            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Uses the same two modes as FindGeometryBySurfaceState, but the plant is chosen by its
        /// PlantCode argument instead of ParameterCache. The tube type's OP_TUB_SUR must also equal
        /// deriva. Geometries with no tube type are tested against the empty default object's
        /// OP_TUB_SUR.
        /// </summary>
        internal Geometry FindGeometryByPlantSurface(string cod_plant, string geom, string deriva, string SURF, bool NoSurfST, string COIL_USE)
        {
            ArrayList theretval = new ArrayList();
            try
            {
                XML_T_GEOMETRIES myGeometriesList = XML_T_GEOMETRIES.GetInstance();
                XML_T_PLANTS myPlantList = XML_T_PLANTS.GetInstance();
                XML_TIPO_TUBI myTipoTubi = XML_TIPO_TUBI.GetInstance();
                var
                   data =
                       from p in myGeometriesList.GeometriesList
                       join p2 in myPlantList.PlantList on p.IDPLANT equals p2.ID
                       join p3 in myTipoTubi.TipoTubo on p.ID equals p3.IDGEOMETRY into tipotubotmp
                       from p4 in tipotubotmp.DefaultIfEmpty(new XML_TIPO_TUBO())
                       select new { g = p, p = p2, tb = p4 };

                if (NoSurfST)
                {
                    // NoSurfST is true in this branch, so only rows with SURF_ST set can match,
                    // and SURF plays no part.
                    foreach (var s in data.Where(x => x.p.PlantCode == cod_plant && x.g.GEOM == geom && x.g.SURF_ST == NoSurfST && x.tb.OP_TUB_SUR == deriva 
                              && x.g.COIL_USE.Contains(COIL_USE)))
                    {
                        return new Geometry(s.g, s.p, s.tb);
                    }
                    return null;
                }

                foreach (var s in data.Where(x => x.p.PlantCode == cod_plant && x.g.GEOM == geom && x.g.SURF == SURF && x.tb.OP_TUB_SUR == deriva 
                      && x.g.COIL_USE.Contains(COIL_USE)))
                {
                    return new Geometry(s.g, s.p, s.tb);
                }

            }
            catch
            {
            }
            return null;
        }


        /// <summary>
        /// Picks the geometry in the cached plant by GEOM and UNI_GEOM alone, with no surface or
        /// coil-use test. It returns the first joined row, so the first tube type for that geometry
        /// wins. It returns null if none match or on an exception.
        /// </summary>
        internal Geometry FindGeometry(string geom, int UNI)
        {
            ArrayList theretval = new ArrayList();
            try
            {
                XML_T_GEOMETRIES myGeometriesList = XML_T_GEOMETRIES.GetInstance();
                XML_T_PLANTS myPlantList = XML_T_PLANTS.GetInstance();
                XML_TIPO_TUBI myTipoTubi = XML_TIPO_TUBI.GetInstance();
                var
                   data =
                       from p in myGeometriesList.GeometriesList
                       join p2 in myPlantList.PlantList on p.IDPLANT equals p2.ID
                       join p3 in myTipoTubi.TipoTubo on p.ID equals p3.IDGEOMETRY into tipotubotmp
                       from p4 in tipotubotmp.DefaultIfEmpty(new XML_TIPO_TUBO())
                       select new { g = p, p = p2, tb = p4 };

                foreach (var s in data.Where(x => x.p.ID == ParameterCache.GetInstance().IDPLANT && x.g.GEOM == geom && x.g.UNI_GEOM == UNI))
                {
                    return new Geometry(s.g, s.p, s.tb);
                }

            }
            catch
            {
            }
            return null;
        }
    }
}
