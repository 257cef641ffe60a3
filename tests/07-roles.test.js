// Sign-in with a user who has only the active-calls role: queuecreator -1.
const { test } = require('node:test');
const assert = require('node:assert');
const { session, click, signIn, signInHome, sql } = require('./page');

test('a user with only the active-calls role opens the admin page without the settings', async () => {
    if (sql('select count(*) from svg_ta_queuenames where active = 1') === '0')
        await session(async page => {
            await signInHome(page);
            if (!(await page.isVisible('#but103'))) await click(page, '#but101');
            await click(page, '#but103');
            await click(page, '#butadminadd4');
            await page.fill('#queuename', 'Roles queue');
            await page.fill('#waitingtime', '60');
            await click(page, '#saveedit4');
            assert.strictEqual(sql('select count(*) from svg_ta_queuenames where active = 1'), '1');
        });
    await session(async page => {
        await signIn(page, 'monitor', 'monitor');
        await click(page, '#but101');
        assert.ok(await page.isVisible('#but102'), 'the admin section is expanded');
        assert.ok(!(await page.isVisible('#but107')), 'no settings section');
    });
});
