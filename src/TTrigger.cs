/*
 * Base for tag-filtered triggers: TOnTriggerEnter checks the collider's tag against whoTriggers
 * and calls the overridable action. By default it marks itself used, so it fires once until
 * recycle clears the flag.
 */
using UnityEngine;
using System.Collections.Generic;


public class TTrigger : TRecyclableObject {
	protected const string TAG_PLAYER = "character";
	protected const string TAG_ENEMY = "enemy";
	protected bool used;
	protected List<string> whoTriggers;
	protected bool disableAfterUse = true;
	
	public TTrigger () : base() {
		
	}
	
	public override void TAwake() {
		base.TAwake();
		used = false;
		// Subclasses must call base.TAwake before addTagToWhoTriggers, or the list is still null.
		whoTriggers = new List<string>();
	}
	
	public override void TUpdate () {
		base.TUpdate();
	}
	
	public override void recycle () {
		base.recycle();
		used = false;
	}
	
	public override void TOnTriggerEnter (Collider other) {
		base.TOnTriggerEnter(other);
		if (!used && checkTags(other.tag)) {
			// Evaluates to disableAfterUse; subclasses that set it false fire on every entry.
			used = true && disableAfterUse;
			action(other);
		}
	}
	
	public void addTagToWhoTriggers (string tag) {
		whoTriggers.Add(tag);
	}
	
	public bool checkTags (string tag) {
		// An empty list accepts any tag.
		if (whoTriggers.Count==0) {
			return true;
		}
		for (int i=0; i<whoTriggers.Count; i++) {
			if (tag==whoTriggers[i]) {
				return true;
			}
		}
		return false;
	}
	
	public virtual void action (Collider other) {
		print("TRIGGER WITHOUT ACTION: " + this);
	}
}
