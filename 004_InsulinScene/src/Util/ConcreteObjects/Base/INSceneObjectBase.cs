/*
 * A scripted scene object whose draw, shadow and collision data come from property scripts. The
 * constructor reads LOD scripts per form for drawing and, when present, for shadows, then builds
 * collision parts. onSetScene builds a draw and a shadow registrator per form for each allowed
 * condition the scene defines. It caches them by scene id and condition so later visits to a scene
 * reuse them, and on the first call it also creates the visual parts. resolveRegistrators reads
 * that cache with the current display condition at render time.
 */
using System;
using System.Collections.Generic;
using SyveVel.Environment.Camera;
using SyveVel.Environment.Mesh.Collision;
using SyveVel.Script;
using SyveVel.Util;
using SyveVel.Util.Content;
using Insulin.Scene.Conditions.Model;
using Insulin.Scene.Conditions.ModelRegistrator;
using Insulin.Scene.Object;
using Insulin.Scene.Object.Dynamic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Insulin.Scene.Util.ConcreteObjects.Base {
	public class INSceneObjectBase<D> : INDynamicSceneObject<D> {
		protected BCPropertyScript script;
		protected BCPropertyScript drawScript;
		protected BCPropertyScript shadowScript;
		/// <summary>
		/// Indexed [form][LOD], with one script per LOD distance.
		/// </summary>
		protected BCPropertyScript[][] lodDrawScripts;
		protected BCPropertyScript[][] lodShadowScripts;

		private string[] allowedConditions;
		private string entityId;
		/// <summary>
		/// Passed to each visual part that createVisualPart builds.
		/// </summary>
		private int concreteVisualPartsType;

		//keys: sceneid, condition
		private Dictionary<string, Dictionary<string, BCPair<INModelRegistrator<D>[], INModelRegistrator<D>[]>>> loadedRegistrators = new Dictionary<string, Dictionary<string, BCPair<INModelRegistrator<D>[], INModelRegistrator<D>[]>>>();
		
		protected List<INSceneVisualPartBase<D>> visualParts = new List<INSceneVisualPartBase<D>>();
		protected List<INSceneCollisionPartBase<D>> collisionParts = new List<INSceneCollisionPartBase<D>>();


		/// <summary>
		/// The base class and formCount both take form-count, which sizes the per-form arrays
		/// below.
		/// </summary>
		public INSceneObjectBase(BCPropertyScript script, int concreteVisualPartsType, int concreteCollisionPartsType) : base(script.getInt("form-count")) {
			this.script = script;
			this.entityId = script.getString("entity-id");
			this.concreteVisualPartsType = concreteVisualPartsType;

			this.formCount = script.getInt("form-count");

			//parse draw scripts
			drawScript = new BCPropertyScript(script.getString("draw-script"));
			// The number of lod-distances entries sets how many LOD scripts each form gets.
			int lodDistCount = BCParseUtil.getFloatArray(drawScript.getString("lod-distances")).Length;
			this.lodDrawScripts = new BCPropertyScript[formCount][];
			// With one form the LOD keys are lod-script-1, lod-script-2 and so on. With several
			// forms the key carries the form too, so form 2, LOD 3 reads lod-script-2-3, both
			// numbers 1-based. Every LOD script gets this object's entity-id.
			if(this.formCount == 1) {
				this.lodDrawScripts[0] = new BCPropertyScript[lodDistCount];
				for(int j = 0; j < lodDistCount; j++) {
					this.lodDrawScripts[0][j] = new BCPropertyScript(drawScript.getString("lod-script-" + (j + 1)));
					this.lodDrawScripts[0][j].setValue("entity-id", this.entityId);
				}
			} else {
				for(int i = 0; i < formCount; i++) {
					this.lodDrawScripts[i] = new BCPropertyScript[lodDistCount];
					for(int j = 0; j < lodDistCount; j++) {
						this.lodDrawScripts[i][j] = new BCPropertyScript(drawScript.getString("lod-script-" + (i + 1) + "-" + (j + 1)));
						this.lodDrawScripts[i][j].setValue("entity-id", this.entityId);
					}
				}
			}

			//parse shadow scripts
			if(script.hasKey("shadow-script") && !script.getString("shadow-script").Equals("NONE")) {
				// Reached only when shadow-script exists and is not NONE; otherwise shadowScript
				// and lodShadowScripts stay null, which getModelData checks for.
				shadowScript = new BCPropertyScript(script.getString("shadow-script"));
				lodDistCount = BCParseUtil.getFloatArray(shadowScript.getString("lod-distances")).Length;
				this.lodShadowScripts = new BCPropertyScript[formCount][];
				if(this.formCount == 1) {
					this.lodShadowScripts[0] = new BCPropertyScript[lodDistCount];
					for(int j = 0; j < lodDistCount; j++) {
						this.lodShadowScripts[0][j] = new BCPropertyScript(shadowScript.getString("lod-script-" + (j + 1)));
						this.lodShadowScripts[0][j].setValue("entity-id", this.entityId);
					}
				} else {
					for(int i = 0; i < formCount; i++) {
						this.lodShadowScripts[i] = new BCPropertyScript[lodDistCount];
						for(int j = 0; j < lodDistCount; j++) {
							this.lodShadowScripts[i][j] = new BCPropertyScript(shadowScript.getString("lod-script-" + (i + 1) + "-" + (j + 1)));
							this.lodShadowScripts[i][j].setValue("entity-id", this.entityId);
						}
					}
				}
			}

			//parse collision part data
			this.addCollisionModelParts("main", script, concreteCollisionPartsType);
		}
		public BCPropertyScript getScript() {
			return this.script;
		}


		//---CONDITIONS
		public string[] getAllowedConditions() {
			// Parsed once and cached. allowed-conditions is split on '|', so day|night gives day
			// and night, and this order decides which condition getValidCondition picks.
			if(this.allowedConditions == null) {
				this.allowedConditions = script.getString("allowed-conditions").Split('|');
			}

			return this.allowedConditions;
		}
		public bool isConditionAllowed(string condition) {
			string[] conditions = getAllowedConditions();
			for(int i = 0; i < conditions.Length; i++)
				if(conditions[i].Equals(condition))
					return true;

			return false;
		}
		public string getStartingCondition() {
			return script.getString("starting-condition");
		}


		//SETUP
		protected void addCollisionModelParts(string prefix, BCPropertyScript script, int concreteCollisionType) {
			// With several forms and a numbered file key, files are numbered from 0, and each
			// collision part gathers the i-th model part of every form. The part count is taken
			// from form 0, so two forms of three parts each give three collision parts of two
			// model parts.
			if(this.formCount > 1 && script.hasKey(prefix + "-collision-model-file-0")) {
				BCCollisionModel[] forms = new BCCollisionModel[this.formCount];
				for(int i = 0; i < formCount; i++)
					forms[i] = INEngine.instance.content.Load<BCCollisionModel>(script.getString(prefix + "-collision-model-file-" + i));

				Vector3 front = script.getVector3(prefix + "-collision-model-front");
				Vector3 up = script.getVector3(prefix + "-collision-model-up");
				Vector3 position = script.getVector3(prefix + "-collision-model-position");

				BCCollisionModelPart[] modelParts = new BCCollisionModelPart[formCount];
				for(int i = 0; i < forms[0].parts.Length; i++) {
					for(int frm = 0; frm < formCount; frm++) {
						modelParts[frm] = forms[frm].parts[i];
					}

					INSceneCollisionPartBase<D> cPart = new INSceneCollisionPartBase<D>(this, modelParts, script, front, up, position, concreteCollisionType);
					this.collisionParts.Add(cPart);
				}
			} else {
				// Otherwise one unnumbered file is used, NONE means no collision parts, and each
				// model part becomes its own collision part.
				string file = script.getString(prefix + "-collision-model-file");
				if(!file.Equals("NONE")) {
					BCCollisionModel collisionModel = INEngine.instance.content.Load<BCCollisionModel>(file);
					Vector3 front = script.getVector3(prefix + "-collision-model-front");
					Vector3 up = script.getVector3(prefix + "-collision-model-up");
					Vector3 position = script.getVector3(prefix + "-collision-model-position");

					BCCollisionModelPart[] modelParts = new BCCollisionModelPart[1];
					for(int i = 0; i < collisionModel.parts.Length; i++) {
						modelParts[0] = collisionModel.parts[i];
						INSceneCollisionPartBase<D> cPart = new INSceneCollisionPartBase<D>(this, modelParts, script, front, up, position, concreteCollisionType);
						this.collisionParts.Add(cPart);
					}
				}

			}
		}

		public string getEntityId() {
			return this.entityId;
		}
		public BCPropertyScript getEntityScript() {
			return this.script;
		}

		public override void onSetScene(INScene<D> owner) {
			base.onSetScene(owner);

			//1. pega registradores apropriados
			Dictionary<string, BCPair<INModelRegistrator<D>[], INModelRegistrator<D>[]>> registratorPairs;
			// The cache for this scene is created on the first visit and reused afterwards.
			registratorPairs = BCGeneralUtil.getValues(loadedRegistrators, owner.getSceneId());
			if(registratorPairs == null) {
				registratorPairs = new Dictionary<string, BCPair<INModelRegistrator<D>[], INModelRegistrator<D>[]>>();
				loadedRegistrators.Add(owner.getSceneId(), registratorPairs);
			}

			string[] conditions = this.getAllowedConditions();
			for(int i = 0; i < conditions.Length; i++) {
				// Conditions the scene does not define get no registrators, and ones already
				// cached are not rebuilt.
				if(owner.getDisplayCondition(conditions[i]) != null) {
					BCPair<INModelRegistrator<D>[], INModelRegistrator<D>[]> registrators;
					registrators = BCGeneralUtil.getValues(registratorPairs, conditions[i]);

					if(registrators == null) {
						registrators = new BCPair<INModelRegistrator<D>[], INModelRegistrator<D>[]>();
						registrators.a = new INModelRegistrator<D>[formCount];
						registrators.b = new INModelRegistrator<D>[formCount];

						for(int form = 0; form < formCount; form++) {
							INModelPart<D> drawPart;
							INModelPart<D> shadowPart;
							// Registrators are built from part 0 of each form; the shadow part is
							// null when the model data has no shadow data.
							getModelPart(owner, conditions[i], 0, form, out drawPart, out shadowPart);

							registrators.a[form] = INRegistratorFactory<D>.createRegistrator("object-draw", script, drawPart);
							registrators.b[form] = INRegistratorFactory<D>.createRegistrator("object-shadow", script, shadowPart);
						}
						
						registratorPairs.Add(conditions[i], registrators);
					}
				}
			}


			//2. inicializar visual parts...
			if(this.visualParts.Count == 0) {
				// Visual parts are created only on the first scene set: one per part in the form 0
				// draw data of the first allowed condition the scene defines. getValidCondition
				// throws when there is none.
				BCPair<INModelData<D>, INModelData<D>> modelData = getModelData(owner, 0, this.getValidCondition(owner));
				INModelData<D> drawData = modelData.a;
				for(int j = 0; j < drawData.getPartCount(); j++) {
					this.visualParts.Add(createVisualPart(j));
				}
			}
		}


		/// <summary>
		/// Scans the allowed conditions in script order.
		/// </summary>
		private string getValidCondition(INScene<D> scene) {
			string[] conditions = getAllowedConditions();
			for(int i = 0; i < conditions.Length; i++)
				if(scene.getDisplayCondition(conditions[i]) != null)
					return conditions[i];

			throw new Exception("No valid condition for object " + getEntityId() + " on scene " + scene.getSceneId());
		}

		/// <summary>
		/// Derived classes can override this to supply their own visual part type.
		/// </summary>
		protected virtual INSceneVisualPartBase<D> createVisualPart(int partNumber) {
			return new INSceneVisualPartBase<D>(this, partNumber, concreteVisualPartsType);
		}




		//RENDERING
		protected override void resolveRegistrators(out INModelRegistrator<D>[] drawRegistrator, out INModelRegistrator<D>[] shadowRegistrator) {
			// Both outputs stay null when there is no display condition. Otherwise the cache must
			// already hold the owner's scene and this condition, as onSetScene fills it.
			drawRegistrator = shadowRegistrator = null;
			if(this.displayCondition == null) return;
			string condition = this.displayCondition.getName();
			Dictionary<string, BCPair<INModelRegistrator<D>[], INModelRegistrator<D>[]>> registratorPairs;
			registratorPairs = BCGeneralUtil.getValues(loadedRegistrators, this.owner.getSceneId());
			BCPair<INModelRegistrator<D>[], INModelRegistrator<D>[]> registrators;
			registrators = BCGeneralUtil.getValues(registratorPairs, condition);

			drawRegistrator = registrators.a;
			shadowRegistrator = registrators.b;
		}

		public BCPair<INModelData<D>, INModelData<D>> getModelData(INScene<D> scene, int form, string condition) {
			// Shadow LOD scripts are passed only when a shadow script was read.
			return INModelData<D>.getModelData(entityId, form, drawScript, lodDrawScripts[form], shadowScript, shadowScript != null ? lodShadowScripts[form] : null, scene, condition);
		}

		public void getModelPart(INScene<D> scene, string condition, int partNumber, int form, out INModelPart<D> drawPart, out INModelPart<D> shadowPart) {
			BCPair<INModelData<D>, INModelData<D>> modelData = getModelData(scene, form, condition);
			// Either output is null when its model data has no part at partNumber, and the shadow
			// output is also null when there is no shadow data.
			drawPart = null;
			if(modelData.a.getPartCount() > partNumber)
				drawPart = modelData.a.getModelPart(entityId, lodDrawScripts[form], partNumber);
			shadowPart = null;
			if((modelData.b != null) && (modelData.b.getPartCount() > partNumber))
				shadowPart = modelData.b.getModelPart(entityId, lodShadowScripts[form], partNumber);
		}







		public override int getVisualPartCount() {
			return this.visualParts.Count;
		}
		public override INScenePart<D> getVisualPart(int index) {
			return this.visualParts[index];
		}

		public override int getCollisionPartCount() {
			return this.collisionParts.Count;
		}
		public override INScenePart<D> getCollisionPart(int index) {
			return this.collisionParts[index];
		}

		public override void handleEvent(object evt) {
			//not used...
		}

		protected override void slowerDrawImpl(GameTime gameTime) { }
		protected override void slowerShadowMapDrawImpl(GameTime gameTime) { }
	}
}
