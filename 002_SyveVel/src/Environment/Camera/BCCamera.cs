using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Common;
using SyveVel.Util.GlobalInfo;
using SyveVel.Environment.Mesh;
using SyveVel.Util.Procedural;
using SyveVel.Common.Vertex;


namespace SyveVel.Environment.Camera
{
    /// <summary>
    /// Base camera class. Holds the camera's frame of reference and projection parameters,
    /// and provides cached view, projection and frustum data.
    /// </summary>
    public class BCCamera : BCNode
    {
        #region Fields

        /// <summary>
        /// Camera's right vector
        /// </summary>
        public Vector3 right;
        /// <summary>
        /// Camera's up vector
        /// </summary>
        public Vector3 up;
        /// <summary>
        /// Camera's look vector
        /// </summary>
        public Vector3 look;
        /// <summary>
        /// Camera's position vector
        /// </summary>
        public Vector3 position;
        /// <summary>
        /// Camera's field of view angle. In radians
        /// </summary>
        public float fov;
        /// <summary>
        /// Camera's aspect distance. width / height
        /// </summary>
        public float aspect;
        /// <summary>
        /// The camera's near geometry clipping distance.
        /// </summary>
        public float zNear;
        /// <summary>
        /// The camera's far geometry clipping distance.
        /// </summary>
        public float zFar;

        /// <summary>
        /// Each cache below is rebuilt only when a caller passes a version greater than the one
        /// stored; passing -1 always recomputes and still overwrites the cache.
        /// </summary>
        private long projectionVersion;
        private Matrix projectionCache;

        /// <summary>
        /// This cache also keys on the last zFar, so a same-version call with a different zFar
        /// recomputes. zNear is not part of the key, so a new zNear alone returns the stale matrix.
        /// </summary>
        private long projectionZFarVersion;
        private float lastProjectionZFar;
        private Matrix projectionZFarCache;

        private long viewVersion;
        private Matrix viewMatrixCache;

        /// <summary>
        /// The planes array is handed out by reference from getViewAndFrustum, so callers see it
        /// change on the next recompute.
        /// </summary>
        private long viewFrutsumVersion;
        private Plane[] frustumCache = new Plane[6];
        #endregion

        #region Methods

        #region Constructor Methods
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="right">Camera's right vector</param>
        /// <param name="up">Camera's up vector</param>
        /// <param name="look">Camera's look vector</param>
        /// <param name="position">Camera's position vector</param>
        /// <param name="fov">Camera's field of view angle. In radians</param>
        /// <param name="aspect">Camera's aspect distance. width / height</param>
        /// <param name="zNear">The camera's near geometry clipping distance.</param>
        /// <param name="zFar">The camera's far geometry clipping distance.</param>
        protected BCCamera(Vector3 right, Vector3 up, Vector3 look, Vector3 position, float fov, float aspect, float zNear, float zFar)
            : base()
        {
            this.right = right;
            this.up = up;
            this.look = look;
            this.position = position;
            this.fov = fov;
            this.aspect = aspect;
            this.zNear = zNear;
            this.zFar = zFar;
        }
        #endregion

        /// <summary>
        /// Copies the frame of reference vectors from another camera.
        /// </summary>
        /// <param name="camera">The camera to copy from</param>
        public virtual void copy(BCCamera camera)
        {
            right = camera.right;
            up = camera.up;
            look = camera.look;
            position = camera.position;
        }
        /// <summary>
        /// Method invoked when the camera become the active one.
        /// </summary>
        /// <param name="width">screen's width</param>
        /// <param name="height">screen's height</param>
        public void onActivated(float width, float height)
        {
            // Aspect is width / height. A zero height gives an infinite or NaN aspect, which then
            // goes into the projection below.
            this.aspect = width / height;

            // -1 bypasses the version check so the matrix pushed to slot 2 always reflects the new
            // aspect.
            BCGlobalInfo.instance.setMatrix(2, this.getProjectionMatrix(-1));
        }

        /// <summary>
        /// Returns the camera's view matrix along with the frustum planes
        /// </summary>
        /// <param name="viewMatrix">view matrix output</param>
        /// <param name="frutsumPlanes">frustum planes output - in the order: left, right, top, bottom, near, far</param>
        public void getViewAndFrustum(out Matrix viewMatrix, out Plane[] frutsumPlanes, long version)
        {
            // The output is assigned first because every path, including the early return, must
            // set both out parameters.
            frutsumPlanes = frustumCache;
            if (version != -1)
            {
                // The version is claimed here, before the view and projection calls below use the
                // same number. This only affects this cache's own counter, not theirs.
                if (this.viewFrutsumVersion < version)
                {
                    this.viewFrutsumVersion = version;
                }
                else
                {
                    // A cached hit returns the view matrix stored at the last full recompute. The
                    // planes array keeps its last contents.
                    viewMatrix = this.viewMatrixCache;
                    return;
                }
            }
            // getting view and projection matrixes separately
            viewMatrix = this.getViewMatrix(version);
            // This stores the view matrix again so the early-return path above gets the same
            // matrix the planes were built from.
            this.viewMatrixCache = viewMatrix;
            Matrix projectionMatrix = this.getProjectionMatrix(version);

            // getting the frustum
            Matrix viewProj = viewMatrix * projectionMatrix;

            BCMathUtil.calculateFrustum(viewProj, frutsumPlanes);
        }

        /// <summary>
        /// Get's the camera's view matrix, calculated from it's parameters.
        /// </summary>
        /// <returns>camera's view matrix</returns>
        public Matrix getViewMatrix(long version)
        {
            if (version != -1)
            {
                if (this.viewVersion < version)
                {
                    this.viewVersion = version;
                }
                else
                {
                    return this.viewMatrixCache;
                }
            }

            // The translation row is minus the dot product of the position with each basis axis.
            // For example, position (0,0,5) with look (0,0,-1) gives a dotZ of -(5 * 1) = -5.
            float dotX = -Vector3.Dot(position, right);
            float dotY = -Vector3.Dot(position, up);
            // The look vector is negated because the view space is right-handed with the camera
            // looking down -Z, matching CreatePerspectiveFieldOfView.
            float dotZ = -Vector3.Dot(position, -look);

            this.viewMatrixCache = Matrix.Identity;

            // The basis vectors are written as columns, which is the inverse of an orthonormal
            // frame. This is only valid while right, up and look stay orthonormal.
            this.viewMatrixCache.M11 = right.X; this.viewMatrixCache.M12 = up.X; this.viewMatrixCache.M13 = -look.X; this.viewMatrixCache.M14 = 0;
            this.viewMatrixCache.M21 = right.Y; this.viewMatrixCache.M22 = up.Y; this.viewMatrixCache.M23 = -look.Y; this.viewMatrixCache.M24 = 0;
            this.viewMatrixCache.M31 = right.Z; this.viewMatrixCache.M32 = up.Z; this.viewMatrixCache.M33 = -look.Z; this.viewMatrixCache.M34 = 0;
            this.viewMatrixCache.M41 = dotX; this.viewMatrixCache.M42 = dotY; this.viewMatrixCache.M43 = dotZ; this.viewMatrixCache.M44 = 1;

            return this.viewMatrixCache;
        }

        /// <summary>
        /// Gets the camera's projection matrix
        /// </summary>
        /// <returns>camera's projection matrix</returns>
        public Matrix getProjectionMatrix(long version)
        {
            if (version != -1)
            {
                if (this.projectionVersion < version)
                {
                    this.projectionVersion = version;
                }
                else
                {
                    return this.projectionCache;
                }
            }

            // CreatePerspectiveFieldOfView throws unless fov is in (0, π) and 0 < zNear < zFar.
            this.projectionCache = Matrix.CreatePerspectiveFieldOfView(fov, aspect, zNear, zFar);

            return this.projectionCache;
        }

        /// <summary>
        /// Gets a new projection matrix, but with a different zFar value
        /// </summary>
        /// <param name="zNear">new zNear value</param>
        /// <param name="zFar">new zFar value</param>
        /// <returns>the new projection matrix</returns>
        public Matrix getProjectionMatrix(long version, float zNear, float zFar)
        {
            if (version != -1)
            {
                // The version is bumped even when only zFar changed, so a later call with the same
                // version and the same zFar hits the cache.
                if (this.projectionZFarVersion < version || this.lastProjectionZFar != zFar)
                {
                    this.projectionZFarVersion = version;
                    this.lastProjectionZFar = zFar;
                }
                else
                {
                    return this.projectionZFarCache;
                }
            }

            this.projectionZFarCache = Matrix.CreatePerspectiveFieldOfView(fov, aspect, zNear, zFar);

            return projectionZFarCache;
        }

        /// <summary>
        /// Draws the camera's frustum
        /// </summary>
        /// <param name="device">graphics device</param>
        /// <param name="time">frame time</param>
        public void Draw(GraphicsDevice device, GameTime time)
        {
            // calculating the frustum - there are probably faster ways to do this
            Matrix viewMatrix = this.getViewMatrix(-1);
            // -1 forces fresh matrices and leaves the versioned caches' counters unchanged.
            Matrix projectionMatrix = this.getProjectionMatrix(-1);

            BoundingFrustum frustum = new BoundingFrustum(viewMatrix * projectionMatrix);
            Vector3[] corners = frustum.GetCorners();

            // The corners are passed in reverse order within each group of four to suit the cube
            // modeler's winding. Reordering them would flip the faces.
            BCMesh mesh = ProceduralModelers.CUBE_MODELER.createCube(corners[3], corners[2], corners[1], corners[0],
                corners[7], corners[6], corners[5], corners[4],
                new BCVertexPosContainer());


            // A new mesh is built and initialised on every call.
            BCMeshGraphicUtil.init(mesh, device);

            // Setting a solid color effect
            BCMeshGraphicUtil.setColorEffect(mesh, Color.Red, device);
            mesh.Draw(time);
        }

        /// <summary>
        /// Return the camera's positio vector
        /// </summary>
        /// <returns>the position vector</returns>
        public Vector3 getPosition()
        {
            // This returns a copy, so callers cannot move the camera through it.
            return new Vector3(position.X, position.Y, position.Z);
        }

        /// <summary>
        /// Returns a vision frame of reference transformation matrix
        /// </summary>
        /// <returns>vision frame of reference transformation matrix</returns>
        public Matrix getTransform()
        {
            return BCMathUtil.createChangeOfFrame(position, right, up, look);
        }

        /// <summary>
        /// Method invoked so the camera can be updated (ex: in case of first person camera, be able to change virtual human position)
        /// </summary>
        /// <param name="time">frame time</param>
        public virtual void update(GameTime time)
        {
        }
        #endregion
    }
}
