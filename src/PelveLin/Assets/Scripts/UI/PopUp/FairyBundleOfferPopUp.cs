/*
 * A fairy offer pop-up for a gem-and-crystal bundle. Before it is shown, it writes the bundle's
 * second quantity into extraText. While the pop-up is visible, each acquired crystal bursts out of
 * it as a pooled particle and flies to the settings menu button. Init hooks crystal acquisition,
 * and each particle is deactivated when it reaches its target.
 */
using UnityEngine;

public class FairyBundleOfferPopUp : FairyOfferPopUp {

	public override void Init() {
		base.Init();

		// This subscription stays in place while the pop-up is hidden, which is why the handler
		// checks isActiveAndEnabled.
		MonoSingleton<CrystalManager>.Instance.OnCrystalAcquired += CrystalAcquiredHandler;
	}
	
	protected override void PrepareBeforeShowPopUp() {
		base.PrepareBeforeShowPopUp();

		if (extraText != null) {
			FairyOfferData fairyOfferData = MonoSingleton<FairyManager>.Instance.GetFairyOfferData(currentFairyOffer);
			ShopItem bundleShopItem = MonoSingleton<ShopManager>.Instance.FindItem(fairyOfferData.shopItemIdentifier);
			// Only GemCrystalBundleShopItem has quantity2. For a missing or different item,
			// extraText keeps whatever the base class set.
			if (bundleShopItem != null && bundleShopItem is GemCrystalBundleShopItem) {
				GemCrystalBundleShopItem gemCrystalBundleShopItem = bundleShopItem as GemCrystalBundleShopItem;
				extraText.SetText(string.Format("x{0}", gemCrystalBundleShopItem.quantity2));
			}
		}
	}
	
	void CrystalAcquiredHandler(CrystalData crystalData) {
		if (isActiveAndEnabled) {
			GameObject crystalParticleObject = MonoSingleton<ObjectPoolManager>.Instance.GetPool("CrystalParticle").RequestObject();
			CrystalParticle crystalParticle = crystalParticleObject.GetComponent<CrystalParticle>();
			crystalParticleObject.transform.position = transform.position;
			crystalParticle.crystalSprite.SetSprite(MonoSingleton<CrystalManager>.Instance.GetCrystalSprite(crystalData.crystalIndex));

			ExplosionParticle explosionParticle = crystalParticle.explosionParticle;
			// The arrival handler unhooks itself, so a reused pooled particle does not pile up
			// handlers.
			explosionParticle.OnTargetReached += CrystalParticleTargetReached;	
			explosionParticle.SetTarget(MonoSingleton<UIManager>.Instance.settingsMenuButtonIconSprite.transform);
			
			// A random angle around the z axis turns "up" into a random direction in the screen
			// plane. For example, 90° gives (-1,0,0), and the burst strength is 500–800.
			Quaternion randomRotation = Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.forward);
			Vector3 explosionDirection = randomRotation * Vector3.up;
			explosionParticle.SetExplosion(explosionDirection, Random.Range(500f, 800f));
			// Activation comes last, so the particle starts with its position, sprite, target and
			// burst already set.
			crystalParticleObject.SetActive(true);
		}
	}
	
	void CrystalParticleTargetReached(ExplosionParticle explosionParticle) {
		explosionParticle.OnTargetReached -= CrystalParticleTargetReached;
		explosionParticle.gameObject.SetActive(false);		
	}
}
